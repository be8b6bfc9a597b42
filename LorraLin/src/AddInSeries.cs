/*
 * Plain property holders: a series record with two master identifiers, an occurrence count and a
 * list of exception records, each with two identifiers and a title.
 */
using System.Collections.Generic;

using Outlook = Microsoft.Office.Interop.Outlook;

namespace LorraLin
{
public class SeriesList
{
	public string masterConferenceId { get; set; }
	public string masterBridgeId { get; set; }
	public int occurrenceCount { get; set; }
	/// <summary>
	/// No initializer, so this is null until a caller assigns a list.
	/// </summary>
	public List<ExceptionList> ExceptionLists { get; set; }
}

public class ExceptionList
{
	public string exceptionConfId { get; set; }
	public string exceptionBridgeId { get; set; }
	public string exceptionTitle { get; set; }
}
}
