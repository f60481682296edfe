/*
 * Declares a note tied to a span of its owner's code, bounded by start and end lines and offsets,
 * with author, creation time, key, message, status, size and baseline.
 */
using System;
using System.Windows;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace  Pelnolia.S7System.Interfaces
{
    public interface IVPCodeNoteTag
    {
        IVPS7Code Owner { get; }
        string Author { get; set; }
        int StartLine { get; set; }
        int EndLine { get; set; }
        DateTime Created { get; set; }
        object Key { get; set; }
        string Message { get; set; }
        Size Size { get; set; }
        EVPCodeNoteStatus Status { get; set; }
        int StartOffset { get; set; }
        int EndOffset { get; set; }
        double Baseline { get; set; }
    }
}
