// Stand-in for the Word interop object model (Microsoft.Office.Interop.Word) as an Outlook
// inspector's WordEditor exposes it: the types and members the add-in uses, with the real names
// and signatures. The forms without arguments stand for the interop's optional COM parameters.
// The in-memory behaviour is in OutlookStandIn (WordDocument.cs).
using System.Collections;

namespace Microsoft.Office.Interop.Word
{
    public enum WdUnits { wdCharacter = 1 }
    public enum WdReplace { wdReplaceNone = 0, wdReplaceOne = 1, wdReplaceAll = 2 }

    public interface _Document
    {
        Application Application { get; }
        Range Content { get; }
        Paragraphs Paragraphs { get; }
    }
    public interface Document : _Document { }

    public interface _Application
    {
        Selection Selection { get; }
    }
    public interface Application : _Application { }

    public interface Selection
    {
        int Delete(ref object Unit, ref object Count);
    }

    public interface Paragraphs : IEnumerable { }

    public interface Paragraph
    {
        Range Range { get; }
    }

    public interface Range
    {
        string Text { get; }
        Range Duplicate { get; }
        Find Find { get; }
        Hyperlinks Hyperlinks { get; }
        void InsertAfter(string Text);
        void InsertBefore(string Text);
        Range Next();
        Range Next(ref object Unit, ref object Count);
        Range Previous();
        Range Previous(ref object Unit, ref object Count);
        void Select();
    }

    public interface Find
    {
        bool Found { get; }
        bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl);
    }

    public interface Hyperlinks
    {
        Hyperlink Add(object Anchor, ref object Address);
        Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target);
    }

    public interface Hyperlink { }
}
