namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
   /// <summary>
   /// A library whose entries the user imports from and exports to files of his choosing.
   /// </summary>
   public interface IImprtExportLibrary
   {
      void Import();
      void Export();
   }
}
