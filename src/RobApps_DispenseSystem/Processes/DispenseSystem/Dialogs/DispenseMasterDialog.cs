/*
 * Gives every Dispense dialog a panel that fills the form, where subclasses place their controls,
 * and a Close menu item whose click closes the form. Subclasses assign Menu before they toggle
 * CancelItemEnabled, which adds or removes that item. ShowMe opens the dialog modeless and owned
 * by the parent's form.
 */
using System;
using System.Windows.Forms;
using ABB.Robotics.Tps.Resources;

namespace ABB.Robotics.Processes.Dispense
{
	/// <summary>
	/// Base of the Dispense dialogs: a main panel to fill and a Close item on the menu.
	/// </summary>
	public class DispenseMasterDialog : Form
	{
		protected DispenseSystem _dispenseSystem;
		protected TpsResourceManager _tpsRm;
		private Panel _mainPanel = new Panel();
		private MenuItem _cancelItem = new MenuItem();

		#region Constructors
		public DispenseMasterDialog(DispenseSystem dispenseSys, TpsResourceManager tpsRM) {
			_dispenseSystem = dispenseSys;
			_tpsRm = tpsRM;
			_mainPanel.Dock = DockStyle.Fill;
			Controls.Add(_mainPanel);
			_cancelItem.Click += new EventHandler(this.CancelItem_Click);
		}
		#endregion

		#region Properties
		protected Panel MainPanel {
			get { return _mainPanel; }
		}

		protected MenuItem CancelItem {
			get { return _cancelItem; }
		}

		/// <summary>
		/// Both accessors go through Menu.MenuItems, so they throw while Menu is still null.
		/// </summary>
		protected bool CancelItemEnabled {
			get { return Menu.MenuItems.Contains(_cancelItem); }
			set {
				if (value) {
					Menu.MenuItems.Add(_cancelItem);
				}
				else {
					Menu.MenuItems.Remove(_cancelItem);
				}
			}
		}
		#endregion

		#region Public Methods
		public void ShowMe(Control parent) {
			// The dialog opens at the owner's top-left corner; a parent outside any form makes
			// FindForm return null, and then Location throws.
			Form owner = parent.FindForm();
			StartPosition = FormStartPosition.Manual;
			Location = owner.Location;
			Show(owner);
		}
		#endregion

		private void CancelItem_Click(object sender, EventArgs e) {
			Close();
		}
	}
}
