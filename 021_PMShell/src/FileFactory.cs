/*
 * Builds venue file readers and writers through the composition root. Each call passes the file
 * name, plus either the venue screen or the entry count, as named constructor arguments. Each
 * object is handed back to the same root when the caller releases it.
 */
using System;
using Foundation.Interfaces;

using Caliburn.Micro;

namespace PMShell
{
    public class FileFactory : IFileFactory
    {
        public IVenueFileReader CreateFileReader(string venueFileName, IScreen venueView)
        {
            // The tuple names must match the reader's constructor parameters. The 'as' cast gives
            // null, rather than throwing, if the resolved object is not an IVenueFileReader.
            return PMCompositionRoot.Instance.Resolve(typeof(PMVenueFileReader),
                new[] { new Tuple<string, object>("venueFileName", venueFileName), new Tuple<string, object>("venueView", venueView) }) as IVenueFileReader;
        }

        public IVenueFileWriter CreateFileWriter(string venueFileName, int numEntries)
        {
            return PMCompositionRoot.Instance.Resolve(typeof(PMVenueFileWriter),
                new[] { new Tuple<string, object>("venueFileName", venueFileName), new Tuple<string, object>("numEntries", numEntries) }) as IVenueFileWriter;
        }

        public void Release(IVenueFileReader instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }

        public void Release(IVenueFileWriter instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }
    }
}
