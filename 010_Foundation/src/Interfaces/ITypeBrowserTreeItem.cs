/*
 * Node of a file-system browser tree covering drives, directories and files, with its depth level,
 * expansion, selection and file-presence state. Children are built by CreateChildren and dropped
 * by RemoveChildren, and UpdateFilePresenceStatus sets FileNotPresent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface ITypeBrowserTreeItem : INotifyPropertyChanged, IDisposable
    {
        string Name { get; }
        string FullPath { get; }
        int Level { get; set; }
        bool IsDirectory { get; }
        bool IsDrive { get; }
        bool IsCDRom { get; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        bool FileNotPresent { get; set; }
        ICollection<ITypeBrowserTreeItem> Children { get; }
        void UpdateFilePresenceStatus();
        void AddFilesToList(IList<object> fileList);
        void CreateChildren();
        void RemoveChildren();
    }
}
