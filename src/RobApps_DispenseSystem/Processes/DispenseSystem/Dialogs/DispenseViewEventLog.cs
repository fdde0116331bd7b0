/*
 * Lists up to ten messages from one controller event log category, keeping only message numbers
 * from 800 to 1000. Rows with higher sequence numbers are placed toward the top. The constructor
 * builds the controls, opens a Controller, loads the category's existing messages and only then
 * subscribes to MessageWritten. Each new message is handed to the dialog's thread with Invoke,
 * filtered by category and number, and inserted into the same list. Activating a row opens a
 * DispenseEventMessage dialog for the message stored in that row's Tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.IOSystemDomain;
using ABB.Robotics.Controllers.RapidDomain;
using ABB.Robotics.Controllers.EventLogDomain;

namespace ABB.Robotics.Processes.Dispense
{
	/// <summary>
	/// Dialog listing the latest dispense messages of the controller event log.
	/// </summary>
	public class DispenseViewEventLog : DispenseMasterDialog
	{
		#region Private Members

		/// <summary>
		/// Category id used both to load existing messages and to filter newly written ones.
		/// </summary>
		private const int _dispenseCategory = 11;

		/// <summary>
		/// Row cap: once this many rows are shown, the bottom row is removed before each new row is
		/// added.
		/// </summary>
		private const int _maxNoOfFaults = 10;

		private ABB.Robotics.Tps.Windows.Forms.ListView _lvFaults;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader _columnDateTime;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader _columnTitle;
		private ABB.Robotics.Tps.Windows.Forms.ColumnHeader _columnCode;
		private ImageList _imageList;
		private ABB.Robotics.Tps.Windows.Forms.MainMenu _mainMenu;
		private Label _lblToOpen;
		private DispenseEventMessage _eventMessage = null;
		private Controller _controller = null;
		#endregion

		#region Public Methods
		public static int DispenseCategory
		{
			get { return _dispenseCategory; }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// The list is filled before Subscribe, so new messages only arrive after the initial rows
		/// exist. Subscribe needs _controller to be set first.
		/// </summary>
		public DispenseViewEventLog(DispenseSystem dispenseSys, TpsResourceManager tpsRM) : base(dispenseSys, tpsRM) {
			this.InitializeComponentNoDesigner();
			_controller = new Controller();
			FillEventListWithCategory(DispenseCategory);
			Subscribe();
		}
		#endregion

		#region Destructor
		/// <summary>
		/// Unsubscribe runs before the controller is disposed because it reaches the event log
		/// through _controller. Any open detail dialog is disposed along with the child controls.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (!this.IsDisposed) {
				// If disposing equals true, dispose all managed 
				// and unmanaged resources. 
				if(disposing) {
					Unsubscribe();
					if (this._eventMessage != null) {
						this._eventMessage.Dispose();
						this._eventMessage = null;
					}

					foreach (Control control in Controls) {
						if (control != null) {
							control.Dispose();
						}
					}
					if (_controller != null) {
						_controller.Dispose();
						_controller = null;
					}
					if (_mainMenu != null) {
						this._mainMenu.Dispose();
						this._mainMenu = null;
					}
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// The image list order (error, warning, information) must match the numeric values of the
		/// message types, since each row's ImageIndex is the type cast to int. Columns are added in
		/// the order code, title, date and time, which matches the row text followed by its two
		/// subitems.
		/// </summary>
		private void InitializeComponentNoDesigner() {
			Size = new System.Drawing.Size(640, 390);
			this._lvFaults = new ABB.Robotics.Tps.Windows.Forms.ListView();
			this._columnDateTime = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			this._columnTitle = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			this._columnCode = new ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			this._lblToOpen = new Label();
			this._lblToOpen.Font = TpsFont.Font10b;
			this._lblToOpen.Location = new System.Drawing.Point(0, 5);
			this._lblToOpen.Size = new System.Drawing.Size(640, 20);
			this._lblToOpen.Text = _tpsRm.GetString("OPTGLD_FAULTS_LBL_TAPTOOPEN");
			this._lvFaults.Columns.Add(this._columnCode);
			this._lvFaults.Columns.Add(this._columnTitle);
			this._lvFaults.Columns.Add(this._columnDateTime);
			this._lvFaults.ShowSelection = true;
			this._lvFaults.ShowNumberOfItems = true;
			this._lvFaults.Scrollable = true;
			this._lvFaults.ForeColor = System.Drawing.Color.Green;
			this._lvFaults.Location = new System.Drawing.Point(2, 25);
			this._lvFaults.Size = new System.Drawing.Size(640, 305);
			this._lvFaults.View = System.Windows.Forms.View.Details;
			this._lvFaults.ItemActivate += new System.EventHandler(this._lvFaults_ItemActivate);
			this._imageList = new ImageList();
			this._imageList.Images.Add(_tpsRm.GetImage("tpu-error16.png"));
			this._imageList.Images.Add(_tpsRm.GetImage("tpu-waringSign16.png"));
			this._imageList.Images.Add(_tpsRm.GetImage("tpu-information16.png"));
			_lvFaults.SmallImageList = _imageList;
			this._columnCode.Text = _tpsRm.GetString("OPTGLD_FAULTS_LBL_CODE");
			this._columnCode.Width = 100;
			this._columnDateTime.Text = _tpsRm.GetString("OPTGLD_FAULTS_LBL_DATETIME");
			this._columnDateTime.Width = 221;
			this._columnTitle.Text = _tpsRm.GetString("OPTGLD_FAULTS_LBL_TITLE");
			this._columnTitle.Width = 315;
			_mainMenu = new ABB.Robotics.Tps.Windows.Forms.MainMenu();
			base.Menu = _mainMenu;
			Text = _tpsRm.GetString("OPTGLD_FAULTS_TXT_CAPTION");
			MainPanel.Controls.Add(_lvFaults);
			MainPanel.Controls.Add(_lblToOpen);
			base.CancelItemEnabled = true;
			base.CancelItem.Text = _tpsRm.GetString("OPTGLD_COMMON_TXT_CLOSE");
		}
		
		private void Subscribe() {
			this._controller.EventLog.MessageWritten += new ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventHandler(this.EventLog_MessageWritten);
		}

		private void Unsubscribe() {
			this._controller.EventLog.MessageWritten -= new ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventHandler(this.EventLog_MessageWritten);

		}
		#endregion Private Methods

		#region Private Event Method
		/// <summary>
		/// Clears the list and adds each message of the category without per-row refresh. Any
		/// failure leaves whatever rows were added so far. The category object is disposed in
		/// finally whether or not loading succeeded.
		/// </summary>
		private void FillEventListWithCategory(int categoryId) {
			EventLogCategory eventLogCategory = null;
			try {
				_lvFaults.Items.Clear();
				eventLogCategory = _controller.EventLog.GetCategory(categoryId);
				foreach (EventLogMessage msg in eventLogCategory.Messages) {
					AddEventMessageToListView(msg, false);
				}
			}
			catch (Exception) {
			}
			finally {
				if (eventLogCategory != null) {
					eventLogCategory.Dispose();
					eventLogCategory = null;
				}
			}
		}

		/// <summary>
		/// Ignores numbers outside 800 to 1000. Each row keeps the message in its Tag so it can be
		/// reordered and opened later. When refresh is true, layout is suspended around the change
		/// and the list is redrawn afterwards, as it is for live events.
		/// </summary>
		private void AddEventMessageToListView(EventLogMessage msg, bool refresh) {
			EventLogMessage evLog = null;
			try {
				if (msg.Number >= 800 && msg.Number <= 1000) {
					if (refresh) {
						this._lvFaults.SuspendLayout();
					}
					ABB.Robotics.Tps.Windows.Forms.ListViewItem lvi = new ABB.Robotics.Tps.Windows.Forms.ListViewItem(msg.Number.ToString());
					lvi.Tag = msg;
					lvi.ImageIndex = (int)msg.Type;
					lvi.SubItems.Add(msg.Title);
					lvi.SubItems.Add(msg.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
					int count = _lvFaults.Items.Count;
					// With ten rows shown, the bottom row is disposed and removed before
					// insertion. This happens even when the new row then goes to the end, so the
					// list never exceeds ten rows.
					if (count >= _maxNoOfFaults) {
						this._lvFaults.Items[count - 1].Dispose();
						_lvFaults.Items.RemoveAt(count - 1);
						count--;
					}
					if (count == 0) {
						_lvFaults.Items.Add(lvi);
					}
					else {
						// Compares the new sequence number with each row from the top. At the
						// first row with a lower sequence number, the new row is placed at index
						// 0. If no row is lower, it is appended once the last row has been
						// checked. For example, with rows 50 and 40, sequence 60 goes to the top
						// and 30 goes to the end.
						for (int index = 0;index < count;index++) {
							evLog = (EventLogMessage)_lvFaults.Items[index].Tag; 
							int seq= evLog.SequenceNumber;
							// Clearing the reference right after reading keeps the finally block
							// from disposing a message that a row's Tag still holds.
							evLog = null;
							if ( msg.SequenceNumber > seq ) {
								_lvFaults.Items.Insert(0, lvi);
								break;
							}
							else if (index == (count - 1)) {
								_lvFaults.Items.Add(lvi);
								break;
							}
						}
					}
					if (refresh) {
						this._lvFaults.ResumeLayout();
						this._lvFaults.Refresh();
					}
				}
			}
			catch (Exception) {
			}
			finally {
				if (evLog != null) {
					evLog.Dispose();
					evLog = null;
				}
			}
		}


		/// <summary>
		/// Any previous detail dialog is disposed before a new one is created for the selected
		/// row's message. A missing selection or any other failure is swallowed.
		/// </summary>
		private void _lvFaults_ItemActivate(object sender, EventArgs e) {
			EventLogMessage msg = null;
			try {
				msg = (EventLogMessage)_lvFaults.SelectedItem.Tag;
				if (this._eventMessage != null) {
					this._eventMessage.Dispose();
					this._eventMessage = null;
				}
				_eventMessage = new DispenseEventMessage(_dispenseSystem, _tpsRm);
				_eventMessage.ShowEvent(msg);
				_eventMessage.ShowMe(this);
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Invoke runs FilterEvents on the thread that owns this dialog, where the list view may be
		/// changed. The caller waits until FilterEvents returns.
		/// </summary>
		private void EventLog_MessageWritten(object sender, ABB.Robotics.Controllers.EventLogDomain.MessageWrittenEventArgs e) {
			this.Invoke(new EventHandler(this.FilterEvents), new object[] {sender, e});
		}

		private void FilterEvents(object sender, EventArgs e) {
			EventLogMessage msg = null;
			try {
				MessageWrittenEventArgs eventArgs = (MessageWrittenEventArgs)e;
				msg = eventArgs.Message;

				// A message that passes the filter is kept by its list row, so the reference is
				// cleared to stop the finally block disposing it. Messages that do not pass are
				// disposed.
				if (msg.CategoryId == DispenseCategory && msg.Number >= 800 && msg.Number <= 1000) {
					AddEventMessageToListView(msg,true);
					msg = null;
				}
			}
			catch (Exception) {
			}
			finally {
				if (msg != null) {
					msg.Dispose();
					msg = null;
				}
			}
		}
		#endregion Private Event Method
	}
}
