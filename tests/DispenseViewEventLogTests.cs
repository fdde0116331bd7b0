/*
 * Drives the event log dialog end to end. Each test writes an XML log to its own temp file, points
 * CONTROLLER_EVENTLOG at it, opens the dialog, then reads back its list rows or a details dialog.
 * Messages written after the dialog opens are polled for on a background thread, so the test pumps
 * window messages while it waits for them.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Processes.Dispense;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DispenseViewEventLogTests : IDisposable
{
	private string _path = Path.GetTempFileName();

	/// <summary>
	/// The log path lives in a process-wide environment variable, so the tests run one at a time.
	/// It must be set before OpenList, because the event log reads it when it is created.
	/// </summary>
	public DispenseViewEventLogTests() {
		Environment.SetEnvironmentVariable("CONTROLLER_EVENTLOG", _path);
	}

	public void Dispose() {
		File.Delete(_path);
	}

	/// <summary>
	/// Both the timestamp's minute and the title repeat the sequence, so sequence 4 gives minute 04
	/// and "Title 4".
	/// </summary>
	private static string Message(int category, int number, int sequence, string type = "Error", string body = "") {
		return string.Format("<Message category=\"{0}\" number=\"{1}\" sequence=\"{2}\" type=\"{3}\" timestamp=\"2026-12-11T08:{2:00}:00\"><Title>Title {2}</Title>{4}</Message>",
			category, number, sequence, type, body);
	}

	private void WriteLog(params string[] messages) {
		File.WriteAllText(_path, "<EventLog>" + string.Concat(messages) + "</EventLog>");
	}

	private static DispenseViewEventLog OpenList() {
		TpsResourceManager tpsRm = new TpsResourceManager("ABB.Robotics.Processes.Dispense.Resources.Strings", typeof(DispenseSystem).Assembly);
		return new DispenseViewEventLog(new DispenseSystem(), tpsRm);
	}

	private static ListView Rows(Form dialog) {
		// Controls[0] is the master dialog's main panel, the first control it adds.
		return dialog.Controls[0].Controls.OfType<ListView>().Single();
	}

	/// <summary>
	/// The file is rewritten after the list is built, so only messages with a sequence above those
	/// read then are raised as written. The loop gives up after ten seconds.
	/// </summary>
	private string[] WaitForTopRow(DispenseViewEventLog list, string[] messages, string code) {
		list.Show();
		WriteLog(messages);
		ListView rows = Rows(list);
		DateTime limit = DateTime.Now.AddSeconds(10);
		while (rows.Items[0].Text != code && DateTime.Now < limit) {
			Application.DoEvents();
		}
		return rows.Items.Cast<ListViewItem>().Select(r => r.Text).ToArray();
	}

	[Fact]
	public void WrittenDispenseMessageAppearsOnTop() {
		string[] log = { Message(11, 801, 1) };
		WriteLog(log);
		using (DispenseViewEventLog list = OpenList()) {
			// Category 12 and number 1001 are left out, and 901 leads as the newest.
			Assert.Equal(new[] { "901", "900", "801" },
				WaitForTopRow(list, log.Concat(new[] { Message(12, 850, 2), Message(11, 1001, 3), Message(11, 900, 4), Message(11, 901, 5) }).ToArray(), "901"));
		}
	}

	[Fact]
	public void FullListDropsItsOldestRowForAWrittenMessage() {
		string[] log = Enumerable.Range(1, 10).Select(i => Message(11, 800 + i, i)).ToArray();
		WriteLog(log);
		using (DispenseViewEventLog list = OpenList()) {
			// With ten rows already shown, 950 pushes out 801 and the count stays at ten.
			Assert.Equal(new[] { "950", "810", "809", "808", "807", "806", "805", "804", "803", "802" },
				WaitForTopRow(list, log.Concat(new[] { Message(11, 950, 11) }).ToArray(), "950"));
		}
	}

	[Fact]
	public void ListShowsTheNewestTenDispenseMessages() {
		WriteLog(Enumerable.Range(1, 12).Select(i => Message(11, 800 + i, i, i % 2 == 0 ? "Warning" : "Information"))
			.Concat(new[] { Message(11, 799, 13), Message(11, 1001, 14), Message(12, 900, 15), Message(11, 1000, 16) }).ToArray());
		using (DispenseViewEventLog list = OpenList()) {
			string[][] rows = Rows(list).Items.Cast<ListViewItem>()
				.Select(r => r.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).Concat(new[] { r.ImageIndex.ToString() }).ToArray()).ToArray();
			// Sequences 13 (number 799), 14 (number 1001) and 15 (category 12) are skipped, so
			// 1000 leads and 804 is the tenth row.
			Assert.Equal(new[] { "1000", "812", "811", "810", "809", "808", "807", "806", "805", "804" }, rows.Select(r => r[0]));
			// The last column is the image index: 0 for Error, 1 for Warning and 2 for
			// Information, which the even and odd sequences here alternate.
			Assert.Equal(new[] { "1000", "Title 16", "2026-12-11 08:16:00", "0" }, rows[0]);
			Assert.Equal(new[] { "812", "Title 12", "2026-12-11 08:12:00", "1" }, rows[1]);
			Assert.Equal(new[] { "811", "Title 11", "2026-12-11 08:11:00", "2" }, rows[2]);
		}
	}

	private static Form OpenDetailsOfRow(DispenseViewEventLog list, int index) {
		list.Show();
		ListView rows = Rows(list);
		rows.Items[index].Selected = true;
		// OnItemActivate is protected, so it is invoked by reflection to act as a tap on the
		// selected row.
		typeof(ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rows, new object[] { EventArgs.Empty });
		// The details dialog is found as the list's only owned form.
		return list.OwnedForms.Single();
	}

	[Fact]
	public void TappedRowOpensItsMessageWithTheSectionsItHasAgainAndAgain() {
		WriteLog(Message(11, 801, 1, "Warning",
			"<Description>Pressure high.</Description><Consequences></Consequences><Causes>Cold.</Causes><Actions>Heat it.</Actions>"), Message(11, 802, 2));
		using (DispenseViewEventLog list = OpenList()) {
			// Row 1 is message 801 because the newest message, 802, is on top. The second open
			// passes only if the list still owns just one form.
			OpenDetailsOfRow(list, 1);
			Control[] shown = OpenDetailsOfRow(list, 1).Controls[0].Controls.Cast<Control>().ToArray();
			Assert.Equal(new[] { "Title 1", "2026-12-11 08:01:00", "Message 801" }, shown.OfType<Label>().Select(l => l.Text));
			// The empty Consequences section is dropped, and each section that is shown has a
			// heading, its text and a blank line.
			Assert.Equal("Description\r\nPressure high.\r\n\r\nCauses\r\nCold.\r\n\r\nActions\r\nHeat it.\r\n\r\n", shown.OfType<TextBox>().Single().Text);
		}
	}

	[Fact]
	public void CloseItemsCloseTheDialogs() {
		WriteLog(Message(11, 801, 1));
		using (DispenseViewEventLog list = OpenList()) {
			Form details = OpenDetailsOfRow(list, 0);
			// Item 0 is the Close item, and closing a form shown modeless disposes it.
			details.Menu.MenuItems[0].PerformClick();
			Assert.True(details.IsDisposed);
			list.Menu.MenuItems[0].PerformClick();
			Assert.True(list.IsDisposed);
		}
	}
}
