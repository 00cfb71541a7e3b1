/*
 * Lets view models drive the current DevExpress dock layout manager without holding the control.
 * It reads and replaces the serialized layout string, and brackets changes with update and init
 * calls. It also creates float groups, reads and names the root group, and removes items. For
 * float windows, it converts points and scales between screen and layout coordinates and finds an
 * owner window by target name.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Docking;
using System.Windows;

namespace BRARIVIA.Docking.Behaviors
{
	public interface ICurrentDockLayoutManagerService
	{
		BaseLayoutItem[] GetItems();
		void FixDecomposedGroups();

		#region LayoutManager

		string GetLayoutString();
		void SetLayoutString(string value);
		void BeginUpdate();
		void EndUpdate();
		void BeginInit();
		void EndInit();
		FloatGroup CreateNewFloatGroup(bool isVisible = true);

		string GetRootGroupName();
		/// <summary>
		/// Устанавливает имя для корневой группы, если оно не установлено.
		/// </summary>
		/// <returns>Имя корневой группы</returns>
		string GetOrCreateRootGroupName();

		LayoutGroup RootGroup { get; }

		#endregion

		#region IDockLayoutManager

		void SetOwnsFloatWindows(bool value);
		bool Remove(BaseLayoutItem item);

		#endregion

		#region robot extensions

		Window GetOwnerWindow(string targetName);

		Point PointFromScreen(Point point);

		Point GetScaleToScreen();

		Point GetScaleFromScreen();

		void FixHiddenInTaskBar();

        void HideRootAutoHideGroups();

        #endregion
	}
}
