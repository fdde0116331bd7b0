namespace ABB.Robotics.Processes.Dispense
{
	/// <summary>
	/// The Dispense process application that the dialogs belong to; they only hand it on.
	/// </summary>
	public class DispenseSystem
	{
	}
}
