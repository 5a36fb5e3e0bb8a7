/*
 * Pairs each file transfer request, get or put, with a Completed event. Each request method
 * returns a 64-bit unsigned number.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Foundation.Interfaces
{
    public interface ISoundwebLondonNodeManager
    {
        UInt64 RequestGetFiles(IEnumerable<string> filenames);
        event EventHandler<RALRAREXGetFileEventArgs> RequestGetFilesCompleted;

        UInt64 RequestPutFiles(IEnumerable<Tuple<string, Stream>> fileStreams);
        event EventHandler<RALRAREXFileEventArgs> RequestPutFilesCompleted;
    }
}
