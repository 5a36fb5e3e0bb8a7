/*
 * Extends the common status parse with FFT, average and sample-rate values, each read from the
 * first line that starts with its key. Parsing stops with false at the first missing piece, and
 * properties set before that point keep their new values.
 */
using Foundation;
using System;
using System.Linq;

namespace Measurement
{
    public abstract class LiveMeasStatus : MeasurementStatus, ILiveMeasStatus
    {
        public LiveMeasStatus()
        {
            _numLines = 7;
        }

        //ParseData
        public SAPI_FFT FFT { get; set; }
        public SAPI_AVERAGE Avg { get; set; }
        public int SampleRate { get; set; }
        public override bool ParseData(string[] lines)
        {
            if (!base.ParseData(lines))
            {
                return false;
            }

            // The key line is required but its value is optional: the text after the key is cut at
            // the end character by ParseForEndChar, and later lines with the same key are ignored.
            var fftKeyLine = lines.FirstOrDefault(d => d.StartsWith(SAPIHelper.FFTKey));
            if (fftKeyLine == null)
            {
                return false;
            }
            var fft = fftKeyLine.Substring(SAPIHelper.FFTKey.Length);
            fft = SAPIHelper.ParseForEndChar(fft);

            SAPI_FFT fftType;
            // Blank or unknown FFT text leaves FFT as it was, without failing the parse.
            if (!String.IsNullOrWhiteSpace(fft) && Enum.TryParse<SAPI_FFT>(fft, out fftType))
            {
                FFT = fftType;
            }

            SAPI_AVERAGE avg;
            if (!SAPIHelper.TryParseAvgKey(lines, out avg))
            {
                return false;
            }
            Avg = avg;

            var sampleKeyLine = lines.FirstOrDefault(d => d.StartsWith(SAPIHelper.SampleRateKey));
            if (sampleKeyLine == null)
            {
                return false;
            }
            var sampRate = sampleKeyLine.Substring(SAPIHelper.SampleRateKey.Length);
            sampRate = SAPIHelper.ParseForEndChar(sampRate);

            int sampleRate = 0;
            // As with FFT, a non-numeric rate keeps the previous SampleRate and still returns
            // true.
            if(int.TryParse(sampRate, out sampleRate))
            {
                SampleRate = sampleRate;
            }

            return true;
        }
    }
}
