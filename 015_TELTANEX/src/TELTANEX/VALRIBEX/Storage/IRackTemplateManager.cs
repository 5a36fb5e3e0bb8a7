namespace TELTANEX.VALRIBEX.Storage
{
   /// <summary>
   /// The rack template library, loaded from and saved to the library directory when the
   /// application starts and closes.
   /// </summary>
   public interface IRackTemplateManager
   {
      void ImportLibrary();
      void ExportLibrary();
   }
}
