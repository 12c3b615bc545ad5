using System;

namespace Galsato.Mark.Ellatec.Libraries.PluginLibrary
{
	/// <summary>
	/// Sets up the main program's progress display before a long-running task.
	/// </summary>
	public delegate void ProgressStartDelegate(string Title, string Message, int MinimumValue, int MaximumValue, int CurrentValue, bool DisplayCancelButton);

	/// <summary>
	/// Updates the main program's progress display.
	/// </summary>
	public delegate void ProgressUpdateDelegate(string Message, int CurrentValue);

	/// <summary>
	/// Closes the main program's progress display.
	/// </summary>
	public delegate void ProgressStopDelegate();

	/// <summary>
	/// Shows a message in the main program while a task runs.
	/// </summary>
	public delegate void MessageStartDelegate(string Title, string Message, bool DisplayCancelButton);

	/// <summary>
	/// Updates the message shown by the main program.
	/// </summary>
	public delegate void MessageUpdateDelegate(string Message);

	/// <summary>
	/// Closes the message shown by the main program.
	/// </summary>
	public delegate void MessageStopDelegate();

	/// <summary>
	/// Returns true when the user has pressed the cancel button of the progress or message display.
	/// </summary>
	public delegate bool GetProgressCancelledDelegate();

	/// <summary>
	/// Sets or clears the cancelled flag of the progress display.
	/// </summary>
	public delegate void SetProgressCancelledDelegate(bool Cancelled);

	/// <summary>
	/// Asks the host of an iPod songs plugin to close it.
	/// </summary>
	public delegate void CloseDelegate();
}
