using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// Jobs 10 and 11: conferences follow their appointments when these are saved, closed,
    /// deleted or pasted, as Outlook raises the events to the add-in.
    /// </summary>
    public class SaveDeleteTests
    {
        /// <summary>
        /// The helper Records reads this file, and one theory truncates it to zero bytes to check
        /// that the add-in rebuilds it.
        /// </summary>
        private static string RecurrenceFile { get { return Path.Combine(AddinSession.UserFolder, "conf", "recurrencelist.xml"); } }

        /// <summary>
        /// Copies the stock user settings and sets using.msoffice.word to false, so every session
        /// in these tests is told not to use Word.
        /// </summary>
        private static AddinSession Start()
        {
            Dictionary<string, string> settings = AddinSession.Alice();
            settings["using.msoffice.word"] = "false";
            return new AddinSession(settings);
        }

        /// <summary>The user opens the appointment, picks Create... in the ribbon's Conferences menu and presses OK.</summary>
        private static List<string> CreateConference(AddinSession session, Appointment a)
        {
            // Opening the window gives the inspector that the ribbon calls need as their context.
            AppointmentInspector inspector = a.Display();
            // Asks the add-in for the Conferences menu XML as the ribbon would; the assertion
            // below fails early if the Create button is missing, before the click is attempted.
            string menu = session.Connect.ConferencesMenu_GetContent(new RibbonControl("ConferencesMenu", null, inspector));
            Assert.Contains("id=\"CreateConferenceButton\" label=\"Create...\" onAction=\"OnNewConference_Clicked\"", menu);
            // The answer callback presses OK on the new-conference form and closes any other form,
            // such as the confirmation that follows, so the returned list holds every dialog seen.
            return Dialogs.Answer(() => session.Connect.OnNewConference_Clicked(new RibbonControl("CreateConferenceButton", "CreateConferenceButton", inspector)),
                f => { if (f is NewConferenceForm) Dialogs.Press(f, "OK"); else f.Close(); });
        }

        /// <summary>A daily series of five, tomorrow at 10:00 (or from start), with its conference, saved and closed.</summary>
        private static Appointment CreateSeries(AddinSession session, DateTime? start = null)
        {
            // The conference is made before the first save, while the pattern is already daily
            // with five occurrences, so the server gets a recurring conference rather than a
            // one-time one.
            Appointment series = session.App.CreateAppointment();
            series.Subject = "Daily stand-up";
            series.Start = start ?? DateTime.Today.AddDays(1).AddHours(10);
            RecurrencePattern pattern = series.GetRecurrencePattern();
            pattern.RecurrenceType = OlRecurrenceType.olRecursDaily;
            pattern.Occurrences = 5;
            CreateConference(session, series);
            // Saving through the inspector's close is what raises the add-in's save handling;
            // dialogs shown there are answered by Dialogs.Answer's default handling.
            Dialogs.Answer(() => series.Inspector.Close(OlInspectorClose.olSave));
            return series;
        }

        /// <summary>The user opens the day'th occurrence, moves it by hours and saves it.</summary>
        private static Appointment MoveOccurrence(Appointment series, int day, int hours, out List<string> seen)
        {
            // Day is an offset from the series start, so day 0 is the first occurrence; with the
            // default 10:00 start, day 2 picks the third occurrence at 10:00.
            Appointment occurrence = (Appointment)series.GetRecurrencePattern().GetOccurrence(series.Start.AddDays(day));
            occurrence.Display();
            // Only the start moves, so once saved the occurrence becomes an exception of the
            // series; a negative hours value moves it earlier.
            occurrence.Start = occurrence.Start.AddHours(hours);
            // The close-and-save dialogs are handed back through seen, so callers can check which
            // message the add-in showed.
            seen = Dialogs.Answer(() => occurrence.Inspector.Close(OlInspectorClose.olSave));
            return occurrence;
        }

        /// <summary>
        /// Returns null when the appointment has no user property of that name, so assertions can
        /// compare a missing value with null.
        /// </summary>
        private static string Prop(AppointmentItem a, string name)
        {
            UserProperty p = a.UserProperties.Find(name, true);
            return p == null ? null : (string)p.Value;
        }

        private static OciServer.Conference ServerConference(AppointmentItem a)
        {
            // Uses the bridge id and conference id the add-in wrote onto the appointment; the
            // result is null once the server no longer holds that conference.
            return ServerFixture.Server.FindConference(Prop(a, "MMBRIDGEID"), Prop(a, "MMCONFID"));
        }

        /// <summary>The recorded series as (master id, occurrence count, exception ids).</summary>
        private static List<Tuple<string, string, string[]>> Records()
        {
            // Each SeriesList element becomes one tuple; the occurrence count stays a string, and
            // exception ids are gathered from any depth under the element, in document order.
            return XDocument.Load(RecurrenceFile).Root.Elements("SeriesList").Select(s => Tuple.Create(
                (string)s.Element("masterConferenceId"), (string)s.Element("occurrenceCount"),
                s.Descendants("exceptionConfId").Select(e => e.Value).ToArray())).ToList();
        }

        // ---- the jobs ----

        [Fact]
        public void SavingAChangedAppointmentModifiesItsConference()
        {
            using (AddinSession session = Start())
            {
                Appointment a = session.App.CreateAppointment();
                a.Subject = "Budget";
                CreateConference(session, a);
                // The first save of a new conference must show no dialog at all, so any message
                // here fails the test.
                Assert.Empty(Dialogs.Answer(() => a.Inspector.Close(OlInspectorClose.olSave)));
                Assert.Equal("Budget", ServerConference(a).Title);

                a.Display();
                a.Subject = "Budget review";
                // Ninety minutes must reach the server as a duration of 1 hour and 30 minutes, as
                // checked below.
                a.Duration = 90;
                List<string> seen = Dialogs.Answer(() => a.Inspector.Close(OlInspectorClose.olSave));

                Assert.Contains(seen, s => s.Contains("Your conference has been modified"));
                OciServer.Conference conference = ServerConference(a);
                Assert.Equal("Budget review", conference.Title);
                // A single appointment's schedule item is the one-time kind, so this cast also
                // checks that the conference did not turn recurring.
                MeetMeConferencingConferenceDuration duration = ((MeetMeConferencingConferenceScheduleScheduleOneTime)conference.Schedule.Item).duration;
                Assert.Equal(1, duration.hours);
                Assert.Equal(30, duration.minutes);
            }
        }

        [Fact]
        public void ASeriesMadeASingleAppointmentStaysSingleAndItsConferenceOneTime()
        {
            using (AddinSession session = Start())
            {
                Appointment series = CreateSeries(session);

                series.Display();
                // Clearing the pattern on the master makes the save a change from recurring to
                // single, which must update the server type and the ISRECURRING property together.
                series.ClearRecurrencePattern();
                List<string> seen = Dialogs.Answer(() => series.Inspector.Close(OlInspectorClose.olSave));

                Assert.Contains(seen, s => s.Contains("Your conference has been modified"));
                Assert.False(series.IsRecurring);
                Assert.Equal("One Time", ServerConference(series).Type);
                Assert.Equal("no", Prop(series, "ISRECURRING"));
            }
        }

        // Also when the recurrence file is empty: the exception starts its series' record.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ChangingAnOccurrenceMakesAnExceptionConferenceRecordedWithItsSeries(bool emptyFile)
        {
            using (AddinSession session = Start())
            {
                Appointment series = CreateSeries(session);
                // With the file emptied after the series was saved, the exception must start a new
                // record for its series rather than fail to read the old one.
                if (emptyFile)
                {
                    File.WriteAllText(RecurrenceFile, "");
                }
                List<string> seen;
                // The third occurrence moved two hours later, from 10:00 to 12:00.
                Appointment exception = MoveOccurrence(series, 2, 2, out seen);

                Assert.Contains(seen, s => s.Contains("The requested conference has been created."));
                Assert.Equal(OlRecurrenceState.olApptException, exception.RecurrenceState);
                // The exception must get its own conference id, distinct from the master's.
                Assert.NotEqual(Prop(series, "MMCONFID"), Prop(exception, "MMCONFID"));
                Assert.Equal("One Time", ServerConference(exception).Type);
                Assert.Equal("Recurring Daily", ServerConference(series).Type);
                // The new conference id is written into the exception's body as well as into its
                // properties.
                Assert.Contains(Prop(exception, "MMCONFID"), exception.Body);
                // Single asserts one record only, keyed by the master's id and listing exactly the
                // one exception.
                Tuple<string, string, string[]> record = Records().Single();
                Assert.Equal(Prop(series, "MMCONFID"), record.Item1);
                Assert.Equal(new[] { Prop(exception, "MMCONFID") }, record.Item3);
            }
        }

        // Dates written short (en-US 3/4/2030): an occurrence moved by an hour still gets its own
        // conference.
        [Fact]
        public void MovingAnOccurrenceByAnHourIsSeenWhateverTheDateFormat()
        {
            // The culture is thread-wide, so it is saved here and restored in the finally block
            // for whatever runs next on this thread.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                using (AddinSession session = Start())
                {
                    // The series starts at 9:00 and the third occurrence moves one hour earlier to
                    // 8:00, a change that only shows in the time part of the short en-US date.
                    Appointment series = CreateSeries(session, new DateTime(2030, 3, 2, 9, 0, 0));
                    List<string> seen;
                    Appointment exception = MoveOccurrence(series, 2, -1, out seen);

                    Assert.Contains(seen, s => s.Contains("The requested conference has been created."));
                    Assert.NotEqual(Prop(series, "MMCONFID"), Prop(exception, "MMCONFID"));
                    Assert.Equal(new[] { Prop(exception, "MMCONFID") }, Records().Single().Item3);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DeletingAnAppointmentDeletesItsConference()
        {
            using (AddinSession session = Start())
            {
                // Saved and closed, then deleted in the explorer.
                Appointment closed = session.App.CreateAppointment();
                closed.Subject = "Closed";
                CreateConference(session, closed);
                closed.Inspector.Close(OlInspectorClose.olSave);
                OciServer.Conference first = ServerConference(closed);
                // The delete must show no dialog and must remove the conference from the server.
                Assert.Empty(Dialogs.Answer(() => closed.Delete()));
                Assert.Null(ServerFixture.Server.FindConference(first.BridgeId, first.ConferenceId));

                // Saved in its window and deleted from there.
                Appointment open = session.App.CreateAppointment();
                open.Subject = "Open";
                CreateConference(session, open);
                // Save keeps the window open, so the delete comes from an open window, which the
                // add-in must also close.
                open.Save();
                OciServer.Conference second = ServerConference(open);
                Assert.Empty(Dialogs.Answer(() => open.Delete()));
                Assert.Null(ServerFixture.Server.FindConference(second.BridgeId, second.ConferenceId));
                Assert.False(open.Inspector.IsOpen);
            }
        }

        [Fact]
        public void DeletingASeriesDeletesItsExceptionConferences()
        {
            using (AddinSession session = Start())
            {
                Appointment series = CreateSeries(session);
                List<string> seen;
                // The second occurrence moved three hours later becomes the series' one exception
                // before the whole series is deleted.
                Appointment exception = MoveOccurrence(series, 1, 3, out seen);
                OciServer.Conference master = ServerConference(series);
                OciServer.Conference own = ServerConference(exception);

                Assert.Empty(Dialogs.Answer(() => series.Delete()));

                Assert.Null(ServerFixture.Server.FindConference(master.BridgeId, master.ConferenceId));
                Assert.Null(ServerFixture.Server.FindConference(own.BridgeId, own.ConferenceId));
                // Deleting the series also removes its record from the recurrence file, leaving no
                // series at all.
                Assert.Empty(Records());
            }
        }

        [Fact]
        public void ReservationlessConferencesAreNeverDeleted()
        {
            using (AddinSession session = Start())
            {
                Appointment saved = session.App.CreateAppointment();
                Appointment unsaved = session.App.CreateAppointment();
                foreach (Appointment a in new[] { saved, unsaved })
                {
                    AppointmentInspector inspector = a.Display();
                    string menu = session.Connect.ConferencesMenu_GetContent(new RibbonControl("ConferencesMenu", null, inspector));
                    // Pulls the tag of the menu item wired to OnReservationlessConference_Clicked
                    // whose tag begins with the conference id 1000001; the ribbon passes this tag
                    // to the handler.
                    string tag = Regex.Match(menu, "tag=\"(1000001:[^\"]+)\"[^>]*onAction=\"OnReservationlessConference_Clicked\"").Groups[1].Value;
                    Dialogs.Answer(() => session.Connect.OnReservationlessConference_Clicked(new RibbonControl("id10", tag, inspector)));
                    // The add-in marks the appointment's conference type so the delete and discard
                    // paths can tell it apart.
                    Assert.Equal("Reservationless", Prop(a, "MMCONFTYPE"));
                }

                saved.Inspector.Close(OlInspectorClose.olSave);
                // One appointment is deleted after saving and the other is discarded unsaved;
                // neither path may remove the conference.
                Assert.Empty(Dialogs.Answer(() => saved.Delete()));
                Assert.Empty(Dialogs.Answer(() => unsaved.Inspector.Close(OlInspectorClose.olDiscard)));

                // The reservationless conference is still on the shared server after both paths.
                Assert.NotNull(ServerFixture.Server.FindConference("meetme1@example.com", "1000001"));
            }
        }

        [Fact]
        public void ClosingANewAppointmentUnsavedDeletesItsConference()
        {
            using (AddinSession session = Start())
            {
                Appointment a = session.App.CreateAppointment();
                a.Subject = "Never saved";
                CreateConference(session, a);
                OciServer.Conference made = ServerConference(a);
                Assert.NotNull(made);

                // Discarding a new appointment must remove the conference made for it and leave
                // nothing in the calendar.
                Assert.Empty(Dialogs.Answer(() => a.Inspector.Close(OlInspectorClose.olDiscard)));

                Assert.Null(ServerFixture.Server.FindConference(made.BridgeId, made.ConferenceId));
                Assert.Empty(session.App.Calendar.FolderItems.Cast<object>());
            }
        }

        // Dragged in the calendar view, no window open: the host program stands in for Outlook, whose
        // product version CalendarFolderEventHandler reads (the test runner's is no Outlook's).
        [Fact]
        public void MovingInTheCalendarViewModifiesTheConferenceOrGivesTheOccurrenceItsOwn()
        {
            // The host process reads the settings from disk, so they are written there first
            // instead of being passed to a session.
            Dictionary<string, string> settings = AddinSession.Alice();
            settings["using.msoffice.word"] = "false";
            AddinSession.WriteSettings(settings);
            // Opens the window, lists and opens the Conferences menu, clicks Create, presses OK on
            // the form and then on the confirmation, and saves with close.
            string create = "menu\nmenu ConferencesMenu\nclick CreateConferenceButton\npress OK\npress OK\nclose save\n";
            // The first appointment is dragged to 15:00 on the same day; the second becomes a
            // daily series and its third occurrence is dragged to 13:00, with any resulting dialog
            // answered with OK.
            string output = RunHost("new\nset subject Moved review\nset start 2030-04-02 10:00\n" + create + "move to 2030-04-02 15:00\npress OK\n"
                + "new\nset subject Moved stand-up\nset start 2030-04-02 09:00\nrecur daily 1 5\n" + create + "move 2030-04-04 to 2030-04-04 13:00\npress OK\n");

            List<OciServer.Conference> conferences = ServerFixture.Server.GetConferences();
            List<OciServer.Conference> review = conferences.Where(c => c.Title == "Moved review").ToList();
            // The host's printout is the failure message, so a failed script shows what the host
            // did.
            Assert.True(review.Count == 1, output);
            // Both sides are converted to UTC, so the comparison does not depend on the DateTime
            // kind the server returns.
            Assert.Equal(new DateTime(2030, 4, 2, 15, 0, 0).ToUniversalTime(), ((MeetMeConferencingConferenceScheduleScheduleOneTime)review[0].Schedule.Item).startTime.ToUniversalTime());

            // SingleOrDefault picks the one-time conference that the dragged occurrence must have
            // received, and yields null if none exists so the next assertion can print the output.
            OciServer.Conference exception = conferences.SingleOrDefault(c => c.Title == "Moved stand-up" && c.Type == "One Time");
            Assert.True(exception != null, output);
            Assert.Equal(new DateTime(2030, 4, 4, 13, 0, 0).ToUniversalTime(), ((MeetMeConferencingConferenceScheduleScheduleOneTime)exception.Schedule.Item).startTime.ToUniversalTime());
            OciServer.Conference series = conferences.Single(c => c.Title == "Moved stand-up" && c.Type == "Recurring Daily");
            // The dragged occurrence must be recorded as the only exception under the series
            // conference's id.
            Tuple<string, string, string[]> record = Records().Single();
            Assert.Equal(series.ConferenceId, record.Item1);
            Assert.Equal(new[] { exception.ConferenceId }, record.Item3);
        }

        /// <summary>The Outlook stand-in's host with the add-in loaded, given typed commands; returns what it printed.</summary>
        private static string RunHost(string commands)
        {
            // The host executable sits beside the test assembly and is started under Mono.
            string host = Path.Combine(Path.GetDirectoryName(typeof(SaveDeleteTests).Assembly.Location), "OutlookHost.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + host + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // Quit is appended so the host stops after the script; closing stdin also marks
                // the end of input.
                process.StandardInput.Write(commands + "quit\n");
                process.StandardInput.Close();
                // Output is read asynchronously before waiting, so a full output pipe cannot stall
                // the host while the test waits on it.
                Task<string> output = process.StandardOutput.ReadToEndAsync();
                // The host gets 60 seconds; if it is still running it is killed, and the assertion
                // then reports what it printed.
                bool ended = process.WaitForExit(60000);
                if (!ended)
                {
                    process.Kill();
                }
                Assert.True(ended, output.Result);
                return output.Result;
            }
        }

        // ---- the branches they rest on ----

        [Fact]
        public void SavingAnAppointmentWhoseConferenceIsGoneSaysItDoesNotExist()
        {
            using (AddinSession session = Start())
            {
                Appointment a = session.App.CreateAppointment();
                a.Subject = "Gone";
                CreateConference(session, a);
                a.Inspector.Close(OlInspectorClose.olSave);
                // The conference is removed on the server alone, so the add-in still holds ids
                // that no longer exist there.
                Assert.True(ServerFixture.Server.RemoveConference(Prop(a, "MMBRIDGEID"), Prop(a, "MMCONFID")));

                a.Display();
                a.Subject = "Gone for good";
                List<string> seen = Dialogs.Answer(() => a.Inspector.Close(OlInspectorClose.olSave));

                // Exactly one dialog: the add-in reports the missing conference by its id and does
                // not recreate it.
                Assert.Equal("DalsaDex Conferencing Outlook Plugin | Conference " + Prop(a, "MMCONFID") + " does not exist. | OK", seen.Single());
            }
        }

        [Fact]
        public void AnExceptionKeepsItsOneRecordUntilItIsDeleted()
        {
            using (AddinSession session = Start())
            {
                Appointment series = CreateSeries(session);
                List<string> seen;
                Appointment exception = MoveOccurrence(series, 2, 2, out seen);
                // The id is kept because it must survive the later save and is used after the
                // exception is deleted.
                string id = Prop(exception, "MMCONFID");
                // The server-wide count before the second save; an unchanged count afterwards
                // shows that no extra conference was made.
                int conferences = ServerFixture.Server.GetConferences().Count;

                // Changed again: its own conference is modified, no other one is made.
                exception.Display();
                exception.Subject = "Moved stand-up";
                seen = Dialogs.Answer(() => exception.Inspector.Close(OlInspectorClose.olSave));
                Assert.Contains(seen, s => s.Contains("Your conference has been modified"));
                Assert.Equal(id, Prop(exception, "MMCONFID"));
                Assert.Equal("Moved stand-up", ServerConference(exception).Title);
                Assert.Equal(conferences, ServerFixture.Server.GetConferences().Count);

                // A second exception joins the same series record.
                Appointment other = MoveOccurrence(series, 3, 1, out seen);
                Assert.Equal(new[] { id, Prop(other, "MMCONFID") }, Records().Single().Item3);

                // Deleted from its window: its conference and record go, the rest stays.
                exception.Display();
                Assert.Empty(Dialogs.Answer(() => exception.Delete()));
                // The bridge id is read from the deleted appointment object, which still holds its
                // properties.
                Assert.Null(ServerFixture.Server.FindConference(Prop(exception, "MMBRIDGEID"), id));
                Assert.NotNull(ServerConference(series));
                Assert.NotNull(ServerConference(other));
                Tuple<string, string, string[]> record = Records().Single();
                // Deleting one of the five occurrences lowers the recorded count from "5" to "4".
                Assert.Equal("4", record.Item2);
                Assert.Equal(new[] { Prop(other, "MMCONFID") }, record.Item3);
            }
        }

        [Fact]
        public void PastingAnExceptionOfAConferenceSeriesIsRefused()
        {
            using (AddinSession session = Start())
            {
                Appointment series = CreateSeries(session);
                List<string> seen;
                Appointment exception = MoveOccurrence(series, 2, 2, out seen);
                IList<Appointment> pasted = null;

                // Pasting an exception of a series that has a conference is refused with a single
                // message, and Paste returns null.
                seen = Dialogs.Answer(() => pasted = session.App.MainExplorer.Paste(session.App.Calendar, exception));
                Assert.Null(pasted);
                Assert.Contains("This is an occurrence or exception to the Series. Please Open and modify to make any changes.", seen.Single());

                // An exception of a series without a conference is pasted.
                Appointment plain = session.App.CreateAppointment();
                // This series has no conference, so its exception takes the ordinary paste path.
                plain.GetRecurrencePattern().Occurrences = 3;
                plain.Save();
                Appointment moved = MoveOccurrence(plain, 7, 1, out seen);
                Assert.Equal(OlRecurrenceState.olApptException, moved.RecurrenceState);
                seen = Dialogs.Answer(() => pasted = session.App.MainExplorer.Paste(session.App.Calendar, moved));
                // Pasting such an exception shows no dialog and yields exactly one new item.
                Assert.Empty(seen);
                Assert.Single(pasted);
            }
        }
    }
}
