/*
 * Bundle metadata and settings: file lists, version, date, product class IDs, reboot and downgrade
 * data, and release notes with their type. It also holds the transfer-method flags, abort time,
 * request-ack throttling and maximum packet size. ParseXML takes a file name.
 */
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IBundleInfo
    {
        List<string> fileNames { get; set; }
        List<string> filesToSend { get; set; }

        string version { get; set; }
        string date { get; set; }
        string productClassIds { get; set; }
        string requiresReboot { get; set; }
        string downgradeList { get; set; }
        string minDllVersion { get; set; }
        string releaseNotes { get; set; }
        ReleaseNoteType releaseNotesType { get; set; }
        bool useTFTP { get; set; }
        bool useFTP { get; set; }
        bool useCRP { get; set; }
        bool useHiQnet { get; set; }
        uint abortTime { get; set; }
        string commandIdString { get; set; }
        /// <summary>
        /// parsedFiles and hiQnetCommands are untyped Hashtables, so callers must cast both keys
        /// and values themselves.
        /// </summary>
        Hashtable parsedFiles { get; set; }
        Hashtable hiQnetCommands { get; set; }
        bool useReqAck { get; set; }
        bool useReqAckThrottle { get; set; }
        int throttleReqAckNum { get; set; }
        int maxPacketSize { get; set; }

        void ParseXML(string fileName);
    }
}
