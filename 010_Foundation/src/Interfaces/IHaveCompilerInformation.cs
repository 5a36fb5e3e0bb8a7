/*
 * Reports whether a compile is in progress, together with the compile result arguments.
 */
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IHaveCompilerInformation
    {
        bool IsCompiling { get; }
        CompileResultEventArgs CompileResult { get; }        
    }
}
