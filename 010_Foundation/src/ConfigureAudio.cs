/*
 * Audio configuration views and states; Wiring is zero and the default.
 */
namespace Foundation
{
    public enum ConfigureAudio
    {
        Wiring,
        MatrixMixer,
        MatrixRouter,
        MediaEngine,
        BlueFinalCompile,
        NotConfigureAudio,
        Active,
        Link,
    }
}
