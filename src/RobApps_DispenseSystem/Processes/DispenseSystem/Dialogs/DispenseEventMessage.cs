/*
 * Shows one controller event log message in a dialog. The constructor builds the controls through
 * InitializeComponent. ShowEvent then sets the type icon, number, title and timestamp, and turns
 * the message's XML body into plain-text sections for the scrolling text box. The caller displays
 * the dialog after ShowEvent has filled it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Text;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Controllers.EventLogDomain;

namespace ABB.Robotics.Processes.Dispense
{
	/// <summary>
	/// Dialog showing the details of one event log message.
	/// </summary>
	public class DispenseEventMessage : DispenseMasterDialog
	{
		private Label _lblMessageNumber;
		private Label _lblMessageTitle;
		private Label _lblMessageDate;
        private ABB.Robotics.Tps.Windows.Forms.TextBox _messageText;
		private PictureBox _picBoxMessageType;
		private ABB.Robotics.Tps.Windows.Forms.MainMenu _mainMenu;

		#region Constructors and destructors
		public DispenseEventMessage(DispenseSystem dispenseSys, TpsResourceManager tpsRM) : base(dispenseSys, tpsRM) {
			InitializeComponent();
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Each child control is released at most once: its field is set to null after Dispose, so
		/// a later call skips it. The whole block runs only when the dialog is not yet disposed and
		/// disposing is true, while base.Dispose runs on every call.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(!this.IsDisposed) {
				// If disposing equals true, dispose all managed 
				// and unmanaged resources. 
				if(disposing) {
					if (_lblMessageNumber != null) {
						_lblMessageNumber.Dispose();
						_lblMessageNumber = null;
					}
					if (_lblMessageTitle != null) {
						_lblMessageTitle.Dispose();
						_lblMessageTitle = null;
					}
					if (_lblMessageDate != null) {
						_lblMessageDate.Dispose();
						_lblMessageDate = null;
					}
					if (_messageText != null) {
						_messageText.Dispose();
						_messageText = null;
					}
					if (_picBoxMessageType != null) {
						_picBoxMessageType.Dispose();
						_picBoxMessageType = null;
					}
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Lays out a 640 by 390 dialog. The number sits at top left and the timestamp is
		/// right-aligned at top right. The 32-pixel type icon sits below the number with the title
		/// beside it, and a word-wrapping, vertically scrolling text area fills the space below.
		/// All text starts empty until ShowEvent fills it.
		/// </summary>
		private void InitializeComponent() {
			this.Size = new System.Drawing.Size (640, 390);
			this._lblMessageNumber = new Label();
			this._lblMessageTitle = new Label();
			this._lblMessageDate = new Label();
			this._messageText =  new ABB.Robotics.Tps.Windows.Forms.TextBox();
			this._picBoxMessageType = new PictureBox();
			this._mainMenu = new ABB.Robotics.Tps.Windows.Forms.MainMenu();
			this._lblMessageNumber.Location = new System.Drawing.Point(16, 8);
			this._lblMessageNumber.Size = new System.Drawing.Size (304, 25);
			this._lblMessageNumber.Text = "";
			this._lblMessageNumber.Font = TpsFont.Font14;
			this._lblMessageTitle.Location = new System.Drawing.Point (55, 45);
			this._lblMessageTitle.Size = new System.Drawing.Size (510, 25);
			this._lblMessageTitle.Text = "";
			this._lblMessageTitle.Font = TpsFont.Font14;
			this._lblMessageDate.Location = new System.Drawing.Point (320, 8);
			this._lblMessageDate.Size = new System.Drawing.Size (304, 25);
			this._lblMessageDate.Text = "";
			this._lblMessageDate.TextAlign = ContentAlignment.TopRight;
			this._lblMessageDate.Font = TpsFont.Font14;
			this._messageText.Location = new System.Drawing.Point (16, 80);
			this._messageText.Multiline = true;
			this._messageText.Enabled = true;
			this._messageText.WordWrap = true;
			this._messageText.ScrollBars = ScrollBars.Vertical;
			this._messageText.Size = new System.Drawing.Size(610, 235);
			this._messageText.Text = "";
			this._messageText.Font = TpsFont.Font12;
			this._messageText.BackColor = Color.White;
			this._picBoxMessageType.Location = new System.Drawing.Point (16, 35);
			this._picBoxMessageType.Size = new System.Drawing.Size(32, 32);
			base.Menu = this._mainMenu;
			Text = _tpsRm.GetString("OPTGLD_FAULTS_TXT_CAPTION");
			BackColor = Color.White;
			MainPanel.Controls.Add(_picBoxMessageType);
			MainPanel.Controls.Add(_messageText);
			MainPanel.Controls.Add(_lblMessageTitle);
			MainPanel.Controls.Add(_lblMessageDate);
			MainPanel.Controls.Add(_lblMessageNumber);
			base.CancelItemEnabled = true;
			base.CancelItem.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_CLOSE");
		}

		/// <summary>
		/// Walks every element of the body in document order and keeps only Description,
		/// Consequences, Causes and Actions elements that have non-empty text. Each kept element
		/// adds its name, its text and a blank line. For example, &lt;Description&gt;Pump
		/// stopped&lt;/Description&gt; becomes "Description\r\nPump stopped\r\n\r\n". All other
		/// elements are dropped.
		/// </summary>
		private string DisplayBody(string xmlBody) {
			XmlParserContext pc = new XmlParserContext(null, null, null, XmlSpace.None);
			XmlTextReader reader = new XmlTextReader(xmlBody, XmlNodeType.Document,pc);
			if (reader != null) {
				reader.WhitespaceHandling = WhitespaceHandling.None;				
				// With no resolver and DTDs ignored, the reader parses the body string without
				// loading external resources or applying DTD content.
				reader.XmlResolver = null;
				reader.DtdProcessing = DtdProcessing.Ignore;
			}
			System.Text.StringBuilder stringBuilder = new StringBuilder();

			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element) {
					// ReadString returns the element's text and moves the reader past it. An
					// element that starts with a child element yields an empty string and is
					// skipped, and its children are visited on later loop passes.
					string str = reader.ReadString();
					if (!string.IsNullOrEmpty(str)) {
						switch (reader.Name) {
							case "Description":
							stringBuilder.Append(string.Format("{0}\r\n{1}\r\n", reader.Name, str));
							stringBuilder.Append("\r\n");
							break;

							case "Consequences":
							stringBuilder.Append(string.Format("{0}\r\n{1}\r\n", reader.Name, str));
							stringBuilder.Append("\r\n");
							break;

							case "Causes":
							stringBuilder.Append(string.Format("{0}\r\n{1}\r\n", reader.Name, str));
							stringBuilder.Append("\r\n");
							break;

							case "Actions":
							stringBuilder.Append(string.Format("{0}\r\n{1}\r\n", reader.Name, str));
							stringBuilder.Append("\r\n");
							break;
						}
					}
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Sets the icon only for Error, Information and Warning; any other type leaves the
		/// previous image. Any exception is swallowed, which can leave the fields partly updated.
		/// </summary>
		internal void ShowEvent(EventLogMessage eventMessage) {
			try {
				switch (eventMessage.Type) {
					case EventLogEntryType.Error:
						_picBoxMessageType.Image = _tpsRm.GetImage("tpu-error32.png");
						break;
					case EventLogEntryType.Information:
						_picBoxMessageType.Image = _tpsRm.GetImage("tpu-information32.png");
						break;
					case EventLogEntryType.Warning:
						_picBoxMessageType.Image = _tpsRm.GetImage("tpu-waring32.png");
						break;
				}
				// The text stays a single space when the message has no body.
				_messageText.Text = " ";
				_lblMessageNumber.Text = _tpsRm.GetString("OPTGLD_FAULTS_LBL_MESSAGE") + " " + eventMessage.Number;
				_lblMessageTitle.Text = eventMessage.Title;
				_lblMessageDate.Text = eventMessage.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);

				if (eventMessage.Body != null) {
					this._messageText.Text = DisplayBody(eventMessage.Body);
				}
				Invalidate();
			}
			catch (Exception) {
			}
		}
	}
}
