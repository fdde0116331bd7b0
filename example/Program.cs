/*
 * Builds a resource manager over the Dispense strings and runs the event log dialog as the
 * application's main window.
 */
using System;
using System.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Processes.Dispense;

static class Program
{
	[STAThread]
	static void Main() {
		TpsResourceManager tpsRm = new TpsResourceManager("ABB.Robotics.Processes.Dispense.Resources.Strings", typeof(DispenseSystem).Assembly);
		Application.Run(new DispenseViewEventLog(new DispenseSystem(), tpsRm));
	}
}
