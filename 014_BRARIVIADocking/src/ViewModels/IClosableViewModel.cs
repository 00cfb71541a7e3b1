namespace BRARIVIA.Docking.ViewModels
{
	/// <summary>
	/// Причина закрытия панели.
	/// </summary>
	public enum CloseReason
	{
		/// <summary>
		/// Просто закрывается панель.
		/// </summary>
		ClosePanel,

		/// <summary>
		/// Закрывается главное окно.
		/// </summary>
		CloseMainWindow,

		/// <summary>
		/// Изменяется активная рабочая область.
		/// </summary>
		ChangeActiveWorkspace,

		/// <summary>
		/// Закрывается группа панелей.
		/// </summary>
		CloseGroupPanels,

		/// <summary>
		/// Закрывается группа панелей на которой была создана текущая.
		/// </summary>
		RemoveParentLayout,

		/// <summary>
		/// The panel is closed after its settings were saved.
		/// </summary>
		Save,

		/// <summary>
		/// The panel is closed after it was cloned.
		/// </summary>
		Clone,

		/// <summary>
		/// The panel is closed for a replay.
		/// </summary>
		Replay,

		/// <summary>
		/// The panel is closed for a replay of the docking workspace.
		/// </summary>
		DockingReplay
	}

	/// <summary>
	/// Lets a view model refuse or delay closing; OnClose runs after the close goes ahead.
	/// </summary>
	public interface IClosableViewModel
	{
		ClosingResponse RequestClose(CloseReason reason);
		void OnClose(CloseReason reason);
	}
}
