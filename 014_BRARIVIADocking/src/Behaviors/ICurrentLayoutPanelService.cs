using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DevExpress.Xpf.Docking;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// Operations on the layout panel of the current view: its parent group, position, float window
	/// and topmost state.
	/// </summary>
	public interface ICurrentLayoutPanelService
	{
		#region LayoutPanel

		/// <summary>
		/// Name of the group holding this panel; SetParentName moves the panel by this name.
		/// </summary>
		string GetParentName();

		PanelPosition GetPosition();

		void SetPosition(PanelPosition position);

		/// <summary>
		/// Устанавливает имя группы.
		/// </summary>
		/// <param name="targetName">Имя для установки</param>
		void SetParentName(string targetName);

		/// <summary>
		/// Returns whether the topmost state could be applied, so callers can tell a missing float
		/// window apart.
		/// </summary>
		bool SetTopmost(bool value);
		bool GetTopmost();

		FloatGroup GetParentFloatGroup();

		LayoutPanel GetParentPanel();

		/// <summary>
		/// Null when the panel is not in a float window, so there is no float size to read.
		/// </summary>
		Size? TryGetFloatSize();

		/// <summary>
		/// Устанавливает размер плавающего окна
		/// </summary>
		/// <param name="size"></param>
		/// <returns>true - если размер был установлен, false - если плаваюшее окно не существует.</returns>
		bool SetFloatSize(Size size);

		void Activate();

		/// <summary>
		/// Does nothing for docked panels; only a floating panel's window is activated.
		/// </summary>
		void ActivateIfFloat();

		/// <summary>
		/// Устанавливает размер плавающего окна, если в окне только одна панель
		/// </summary>
		/// <param name="size"></param>
		/// <returns>true - если размер был установлен, false - если в окне загруженно более одной панели или плаваюшее окно не существует.</returns>
		bool SetFloatSizeIfSingle(Size size);

		void InvalidateMeasure();

		bool GetIsActive();

		void Show();

		void Hide();

		/// <summary>
		/// Пытается активировать плавающее окно в ближайший доступный момент. Не гарантирует активацию.
		/// </summary>
		Task ActivateIfFloatAsync(DispatcherPriority priority);
		#endregion
	}
}
