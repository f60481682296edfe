using Pelnolia.S7System.Contracts.Blocks;


namespace Pelnolia.S7System.Interfaces
{
   /// <summary>
   /// Interface representing a single block in the blocklist and the corresponding
   /// reference list filter
   /// </summary>
   public interface IVPS7RefListBlock 
   {
      /// <summary>
      /// The block the class is represernting in the block list
      /// </summary>
      IVPS7BlockType Block { get; set; }

      /// <summary>
      /// Name of the block shown in the filter list.
      /// </summary>
      string BlockName { get; }

      /// <summary>
      /// Flag indicating if this block is selected in the filter
      /// </summary>
      bool IsSelected { get; set; }

      /// <summary>
      /// Block symbol (external symbol to be shown in reference list).
      /// </summary>
      /// <remarks>This is a hack for better UX with errortouleous friend blocks. It will not be stored to ref list filter settings file.</remarks>
      string BlockSymbol { get; set; }

      /// <summary>
      /// Sets the flag IsSelected without run further code
      /// </summary>
      void SetUnSelected();

      /// <summary>
      /// Sets the flag IsSelected without run further code
      /// </summary>
      void SetSelected();
   }
}
