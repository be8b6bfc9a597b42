// Stand-in for the Word editor of an Outlook inspector: a document over the appointment's body
// text behind the interop interfaces in Word.cs. The document's text is the item's Body. Like
// Word's, ranges and paragraphs follow edits made elsewhere in the text; a paragraph ends after
// its mark ("\n", "\r\n" or "\r"); a range's Next()/Previous() is the next/previous character.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookStandIn
{
    public class WordDocument : Word.Document, Word.Application
    {
        private readonly Appointment m_Item;
        private readonly List<WeakReference> m_Ranges = new List<WeakReference>();
        internal readonly List<WordHyperlink> m_Links = new List<WordHyperlink>();
        private WordSelection m_Selection;

        internal WordDocument(Appointment item)
        {
            m_Item = item;
        }

        // The document is its own Word application: Application.Selection is this document's selection.
        public Word.Application Application { get { return this; } }

        public Word.Selection Selection
        {
            get
            {
                if (m_Selection == null)
                    m_Selection = new WordSelection(new WordRange(this, 0, 0));
                return m_Selection;
            }
        }

        public Word.Range Content { get { return new WordRange(this, 0, Text.Length); } }
        public Word.Paragraphs Paragraphs { get { return new WordParagraphs(this); } }

        public string Text { get { return m_Item.m_Text; } }
        public IList<WordHyperlink> Hyperlinks { get { return m_Links.AsReadOnly(); } }

        internal void Track(WordRange range)
        {
            m_Ranges.Add(new WeakReference(range));
        }

        internal void Edit(int a, int b, string text, WordRange editor)
        {
            m_Item.EditText(a, b, text, editor);
        }

        // The characters a..b were replaced by n others: every other range follows.
        internal void Adjust(int a, int b, int n, WordRange editor)
        {
            m_Ranges.RemoveAll(w => !w.IsAlive);
            foreach (WeakReference w in m_Ranges.ToArray())
            {
                WordRange range = (WordRange)w.Target;
                if (range != null && range != editor)
                    range.Shift(a, b, n);
            }
            m_Links.RemoveAll(l => l.m_Range.m_Start == l.m_Range.m_End);
        }

        internal static bool IsMark(string text, int i)
        {
            return text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n'));
        }

        internal static int ParagraphStart(string text, int p)
        {
            while (p > 0 && !IsMark(text, p - 1))
                p--;
            return p;
        }

        internal static int ParagraphEnd(string text, int p)
        {
            while (p < text.Length && !IsMark(text, p))
                p++;
            return Math.Min(p + 1, text.Length);
        }
    }

    public class WordSelection : Word.Selection
    {
        internal readonly WordRange m_Range;

        internal WordSelection(WordRange range)
        {
            m_Range = range;
        }

        /// <summary>Deletes the selection, or Count characters after an empty selection.</summary>
        public int Delete(ref object Unit, ref object Count)
        {
            WordRange.CheckUnit(Unit);
            if (m_Range.m_Start == m_Range.m_End)
                m_Range.m_End = Math.Min(m_Range.Document.Text.Length, m_Range.m_Start + WordRange.Units(Count));
            if (m_Range.m_Start == m_Range.m_End)
                return 0;
            m_Range.Replace("");
            return 1;
        }
    }

    public class WordParagraphs : Word.Paragraphs
    {
        private readonly WordDocument m_Document;

        internal WordParagraphs(WordDocument document)
        {
            m_Document = document;
        }

        // Enumerates live: the next paragraph is the one that follows the current one when the
        // caller moves on, so deleting the current paragraph does not skip the next.
        public IEnumerator GetEnumerator()
        {
            WordRange next = new WordRange(m_Document, 0, 0);
            while (next.m_Start < m_Document.Text.Length)
            {
                WordParagraph paragraph = new WordParagraph(m_Document, next.m_Start);
                int end = WordDocument.ParagraphEnd(m_Document.Text, next.m_Start);
                next = new WordRange(m_Document, end, end);
                yield return paragraph;
            }
        }
    }

    public class WordParagraph : Word.Paragraph
    {
        private readonly WordDocument m_Document;
        private readonly WordRange m_Anchor;

        internal WordParagraph(WordDocument document, int start)
        {
            m_Document = document;
            m_Anchor = new WordRange(document, start, start);
        }

        public Word.Range Range
        {
            get
            {
                string text = m_Document.Text;
                int start = WordDocument.ParagraphStart(text, Math.Min(m_Anchor.m_Start, text.Length));
                return new WordRange(m_Document, start, WordDocument.ParagraphEnd(text, start));
            }
        }
    }

    public class WordRange : Word.Range
    {
        private readonly WordDocument m_Document;
        internal int m_Start;
        internal int m_End;
        private WordFind m_Find;

        internal WordRange(WordDocument document, int start, int end)
        {
            m_Document = document;
            m_Start = start;
            m_End = end;
            document.Track(this);
        }

        public int Start { get { return m_Start; } }
        public int End { get { return m_End; } }
        internal WordDocument Document { get { return m_Document; } }

        public string Text { get { return m_Document.Text.Substring(m_Start, m_End - m_Start); } }
        public Word.Range Duplicate { get { return new WordRange(m_Document, m_Start, m_End); } }
        public Word.Hyperlinks Hyperlinks { get { return new WordHyperlinks(m_Document); } }

        public Word.Find Find
        {
            get
            {
                if (m_Find == null)
                    m_Find = new WordFind(this);
                return m_Find;
            }
        }

        // Both insertions widen this range over the new text.
        public void InsertAfter(string Text)
        {
            m_Document.Edit(m_End, m_End, Text, this);
            m_End += Text.Length;
        }

        public void InsertBefore(string Text)
        {
            m_Document.Edit(m_Start, m_Start, Text, this);
            m_End += Text.Length;
        }

        public Word.Range Next()
        {
            object missing = Missing.Value;
            return Next(ref missing, ref missing);
        }

        // The Count'th character after the range. Word's text always ends with a paragraph mark;
        // here the end of the text stands for it, as an empty range. Past it there is none.
        public Word.Range Next(ref object Unit, ref object Count)
        {
            CheckUnit(Unit);
            int p = m_End + Units(Count) - 1;
            int length = m_Document.Text.Length;
            if (p > length)
                return null;
            return new WordRange(m_Document, p, Math.Min(p + 1, length));
        }

        public Word.Range Previous()
        {
            object missing = Missing.Value;
            return Previous(ref missing, ref missing);
        }

        public Word.Range Previous(ref object Unit, ref object Count)
        {
            CheckUnit(Unit);
            int p = m_Start - Units(Count);
            if (p < 0)
                return null;
            return new WordRange(m_Document, p, p + 1);
        }

        public void Select()
        {
            WordSelection selection = (WordSelection)m_Document.Selection;
            selection.m_Range.m_Start = m_Start;
            selection.m_Range.m_End = m_End;
        }

        internal void Replace(string text)
        {
            m_Document.Edit(m_Start, m_End, text, this);
            m_End = m_Start + text.Length;
        }

        // The characters a..b were replaced by n others elsewhere. Text inserted where a range starts
        // goes before it; text inserted where it ends stays outside it.
        internal void Shift(int a, int b, int n)
        {
            bool empty = m_Start == m_End;
            m_Start = Move(m_Start, a, b, n, true);
            m_End = empty ? m_Start : Math.Max(m_Start, Move(m_End, a, b, n, false));
        }

        private static int Move(int p, int a, int b, int n, bool start)
        {
            if (p < a || (p == a && (b > a || !start)))
                return p;
            if (p >= b)
                return p + n - (b - a);
            return a;
        }

        internal static void CheckUnit(object unit)
        {
            if (unit != null && !(unit is Missing) && Convert.ToInt32(unit) != (int)Word.WdUnits.wdCharacter)
                throw new ArgumentException("Only character units are supported.");
        }

        internal static int Units(object count)
        {
            return count == null || count is Missing ? 1 : Convert.ToInt32(count);
        }
    }

    /// <summary>Plain-text find (case-insensitive unless MatchCase) and replace, as Word's Find on a range.</summary>
    public class WordFind : Word.Find
    {
        private readonly WordRange m_Range;
        private bool m_Found;

        internal WordFind(WordRange range)
        {
            m_Range = range;
        }

        public bool Found { get { return m_Found; } }

        // Searches the range (an empty range: from it to the end of the text). On a match the range
        // moves onto it. ReplaceWith applies only with Replace = wdReplaceOne or wdReplaceAll, as in
        // Word. An empty FindText matches the range as it is.
        public bool Execute(ref object FindText, ref object MatchCase, ref object MatchWholeWord, ref object MatchWildcards,
            ref object MatchSoundsLike, ref object MatchAllWordForms, ref object Forward, ref object Wrap, ref object Format,
            ref object ReplaceWith, ref object Replace, ref object MatchKashida, ref object MatchDiacritics,
            ref object MatchAlefHamza, ref object MatchControl)
        {
            string what = FindText as string ?? "";
            if (what.Length == 0)
                return m_Found = true;
            StringComparison comparison = MatchCase is bool && (bool)MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            string with = ReplaceWith as string;
            int mode = Replace == null || Replace is Missing ? 0 : Convert.ToInt32(Replace);
            string text = m_Range.Document.Text;
            int end = m_Range.m_Start == m_Range.m_End ? text.Length : m_Range.m_End;
            int i = text.IndexOf(what, m_Range.m_Start, end - m_Range.m_Start, comparison);
            m_Found = i >= 0;
            while (i >= 0)
            {
                m_Range.m_Start = i;
                m_Range.m_End = i + what.Length;
                if (with == null || mode == (int)Word.WdReplace.wdReplaceNone)
                    break;
                m_Range.Replace(with);
                end += with.Length - what.Length;
                if (mode != (int)Word.WdReplace.wdReplaceAll)
                    break;
                text = m_Range.Document.Text;
                i = m_Range.m_End < end ? text.IndexOf(what, m_Range.m_End, end - m_Range.m_End, comparison) : -1;
            }
            return m_Found;
        }
    }

    public class WordHyperlinks : Word.Hyperlinks
    {
        private readonly WordDocument m_Document;

        internal WordHyperlinks(WordDocument document)
        {
            m_Document = document;
        }

        public Word.Hyperlink Add(object Anchor, ref object Address)
        {
            object missing = Missing.Value;
            return Add(Anchor, ref Address, ref missing, ref missing, ref missing, ref missing);
        }

        // The link covers the anchor's text without its paragraph mark. TextToDisplay replaces that
        // text; an anchor with no text gets the address as its text.
        public Word.Hyperlink Add(object Anchor, ref object Address, ref object SubAddress, ref object ScreenTip, ref object TextToDisplay, ref object Target)
        {
            WordRange anchor = (WordRange)Anchor;
            string address = Convert.ToString(Address);
            WordRange link = new WordRange(m_Document, anchor.m_Start, anchor.m_End);
            string text = m_Document.Text;
            while (link.m_End > link.m_Start && (text[link.m_End - 1] == '\n' || text[link.m_End - 1] == '\r'))
                link.m_End--;
            string display = TextToDisplay as string;
            if (display != null)
                link.Replace(display);
            else if (link.m_Start == link.m_End)
                link.Replace(address);
            WordHyperlink hyperlink = new WordHyperlink(link, address);
            m_Document.m_Links.Add(hyperlink);
            return hyperlink;
        }
    }

    public class WordHyperlink : Word.Hyperlink
    {
        internal readonly WordRange m_Range;
        private readonly string m_Address;

        internal WordHyperlink(WordRange range, string address)
        {
            m_Range = range;
            m_Address = address;
        }

        public string Address { get { return m_Address; } }
        public string TextToDisplay { get { return m_Range.Text; } }
    }
}
