/*
 * Extension methods over S7 code objects: splitting the code's source stream into lines with a
 * caller-given encoding, keeping a code object's note-tag list free of duplicates, setting a tag's
 * text range, and serialising a tag into a "note" XML element. NoteTagSetRange acts only on tags
 * already in their owner's NoteTags list, so a tag must be added with NoteTagAdd before its range
 * can be set.
 */
namespace Pelnolia.S7System.Extension.Document
{
  #region Using Directives

  using System.Text;
  using System.Xml.Linq;

  using Pelnolia.S7System.Extension.Compiler;
  using Pelnolia.S7System.Interfaces;
  using Pelnolia.S7System.Types;
  using Pelnolia.VPSystem.VPManagement;

  #endregion


  public static class VPS7CodeExtension
  {
    #region Methods

    public static VPCodeLines ExtractLinesOfCode(this IVPS7Code codeInstance, Encoding encoding)
    {
      // A null code instance yields an empty line collection instead of an exception.
      if (codeInstance == null) return new VPCodeLines();

      return codeInstance.SourceCodeProvider.SourceCode.ExtractLinesOfStream(encoding);
    }

    public static void NoteTagAdd(this IVPS7Code codeInstance, IVPCodeNoteTag noteTag)
    {
      if (noteTag == null) return;

      // The Contains check keeps each tag in the list at most once, so adding the same tag twice
      // stores it once.
      if (!codeInstance.NoteTags.Contains(noteTag))
      {
        codeInstance.NoteTags.Add(noteTag);
      }
    }

    public static void NoteTagRemove(this IVPS7Code codeInstance, IVPCodeNoteTag noteTag)
    {
      if (noteTag == null) return;

      if (codeInstance.NoteTags.Contains(noteTag))
      {
        codeInstance.NoteTags.Remove(noteTag);
      }
    }

    public static void NoteTagSetRange(this IVPCodeNoteTag noteTag, int startLine, int endLine, int startOffset, int endOffset)
    {
      if (noteTag == null) return;
      // Tags not registered in their owner's NoteTags list are left unchanged.
      if (!noteTag.Owner.NoteTags.Contains(noteTag)) return;

      noteTag.StartLine = startLine;
      noteTag.EndLine = endLine;
      noteTag.StartOffset = startOffset;
      noteTag.EndOffset = endOffset;
      // Every range update also sets Baseline to the fixed value 16, whatever it held before.
      noteTag.Baseline = 16;
    }

    public static XElement NoteTagCreateXml(this IVPS7Code codeInstance, IVPCodeNoteTag noteTag)
    {
      var codeNoteElement = new XElement("note");

      // A null tag still produces a bare "note" element with no attributes, so callers always get
      // an element back.
      if (noteTag == null) return codeNoteElement;

      // Attribute names are written exactly as here, including "autor" and "heigth", so any reader
      // of this XML must use these same spellings.
      codeNoteElement.SetAttributeValue("autor", noteTag.Author);
      codeNoteElement.SetAttributeValue("startline", noteTag.StartLine);
      codeNoteElement.SetAttributeValue("endline", noteTag.EndLine);
      // The creation time is stored through GetUtcTimeStamp, and the status enum is written as its
      // integer value.
      codeNoteElement.SetAttributeValue("created", noteTag.Created.GetUtcTimeStamp());
      codeNoteElement.SetAttributeValue("msg", noteTag.Message);
      codeNoteElement.SetAttributeValue("width", noteTag.Size.Width);
      codeNoteElement.SetAttributeValue("heigth", noteTag.Size.Height);
      codeNoteElement.SetAttributeValue("status", (int) noteTag.Status);
      codeNoteElement.SetAttributeValue("startoffs", noteTag.StartOffset);
      codeNoteElement.SetAttributeValue("endoffs", noteTag.EndOffset);

      return codeNoteElement;
    }
    #endregion
  }
}
