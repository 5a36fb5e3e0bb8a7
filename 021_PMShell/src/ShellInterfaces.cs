namespace PMShell
{
    using Caliburn.Micro;
    using Foundation.Interfaces;

    /// <summary>
    /// Outcome of reading or writing a venue file.
    /// </summary>
    public enum FileOperationResult
    {
        Unknown,
        Success,
        Failure,
        Cancelled
    }

    public interface IVenueFileIO
    {
        string CurrentVenueFileName { get; }

        bool IsReading { get; }

        /// <summary>
        /// The shell's screens, among them the venue views the file writes and reads into.
        /// </summary>
        IObservableCollection<IScreen> Items { get; set; }

        FileOperationResult Read(string fileName, bool loadingTemplate);

        FileOperationResult Write(string fileName, bool logExceptionsAsErrors = true);

        void CancelAutoSaveAndDeleteFile();

        void CancelWritingAndDeleteFile();

        int GetVenueEntryCount();

        void ClearAllData(bool restoreDefaults = true);

        void SaveWindowSet();

        bool IsCurrentVenueFileVersion(string filename);

        /// <summary>
        /// The rule engine takes these rules beside its own (a rule whose name it holds is kept
        /// once) and evaluates them on its timer.
        /// </summary>
        void RuleEngineAppendRuleStatements(System.Collections.Generic.List<TELTANEX.VALRIBEX.Controls.LogicStatement> logicStatements);

        /// <summary>
        /// The rule engine takes these rules in place of its own and evaluates them on its timer.
        /// </summary>
        void RuleEngineSetRuleStatements(System.Collections.Generic.List<TELTANEX.VALRIBEX.Controls.LogicStatement> logicStatements);
    }

    public interface IVenueFileReader
    {
        void Close();
    }

    public interface IVenueFileWriter
    {
        bool Close();
    }

    /// <summary>
    /// Creates the reader and writer of one venue file and releases them when done.
    /// </summary>
    public interface IFileFactory
    {
        IVenueFileReader CreateFileReader(string venueFileName, IScreen venueView);

        IVenueFileWriter CreateFileWriter(string venueFileName, int numEntries);

        void Release(IVenueFileReader instance);

        void Release(IVenueFileWriter instance);
    }

    /// <summary>
    /// Associates each working mode with the tool panels it shows.
    /// </summary>
    public interface IModeTransitionManager
    {
        void Initialize();
    }

    /// <summary>
    /// The state machine's modes by label.
    /// </summary>
    public interface IEnumToModeTranslator : IHaveDefaultState
    {
        void Register(IMode mode);

        IMode Translate(System.Enum label);
    }

    public interface IInitializeTeltanexApp : IApplicationDependency
    {
    }

    public interface IPMDebugRibbonViewModel : IApplicationDependency
    {
    }
}
