/*
 * Shows the wait cursor inside a using block: the constructor saves the current override cursor
 * and Dispose puts it back, so nested scopes unwind in order.
 */
namespace CommonControls
{
	using System;
	using System.Windows.Input;

	//Scope the cursor
	public class UIWaitCursor
		: IDisposable
	{
		private Cursor _previousCursor;

		public UIWaitCursor()
		{
			_previousCursor = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Mouse.OverrideCursor = _previousCursor;
		}

		#endregion
	}
}
