/*
 * Saves and restores a DevExpress layout for its associated object, writes the element's layout
 * version into it, and can refuse stored layouts whose version differs. A restore happens in three
 * ways: when the service attaches (reading the LayoutString attached property), whenever
 * LayoutString changes on an element, and through ILayoutSerializationService.Deserialize. A
 * before-load handler registered on attach compares the restored version with the element's
 * current layout version when ResetLayoutByNewVersion is set. A mismatched layout is then not
 * applied.
 */
using System.ComponentModel.Design;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core.Serialization;

namespace BRARIVIA.Docking.Behaviors
{
	/// <summary>
	/// DX сервис, основанный на <see cref="LayoutSerializationService"/>, с добавленной поддержкой разрыва(перезагрузки) DX лейаутов при несоответствии версий
	/// </summary>
	public class LayoutSerializationServiceEx : ServiceBase, ILayoutSerializationService
	{
		public static readonly DependencyProperty ResetLayoutByNewVersionProperty =
			DependencyProperty.RegisterAttached("ResetLayoutByNewVersion", typeof(bool), typeof(LayoutSerializationServiceEx), new PropertyMetadata(false));

		/// <summary>
		/// A change deserializes the new string into the element at once, even when no service is
		/// attached to it; null or whitespace strings are ignored by DeserializeLayout.
		/// </summary>
		public static readonly DependencyProperty LayoutStringProperty =
			DependencyProperty.RegisterAttached("LayoutString", typeof(string), typeof(LayoutSerializationServiceEx), new PropertyMetadata(null, LayoutStringChanged));

		public static void SetResetLayoutByNewVersion(DependencyObject element, bool value)
		{
			element.SetValue(ResetLayoutByNewVersionProperty, value);
		}

		public static bool GetResetLayoutByNewVersion(DependencyObject element)
		{
			return (bool)element.GetValue(ResetLayoutByNewVersionProperty);
		}

		private static void LayoutStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var element = (DependencyObject)d;
			var value = e.NewValue as string;
			DeserializeLayout(element, value);
		}

		public static void SetLayoutString(DependencyObject element, string value)
		{
			element.SetValue(LayoutStringProperty, value);
		}

		public static string GetLayoutString(DependencyObject element)
		{
			return (string)element.GetValue(LayoutStringProperty);
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// The handler is registered before the first deserialization, so the version check
			// already applies to the LayoutString read here.
			DXSerializer.AddBeforeLoadLayoutHandler(AssociatedObject, BeforeLoadLayoutHandler);
			var layoutString = GetLayoutString(AssociatedObject);
			DeserializeLayout(AssociatedObject, layoutString);
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();
			DXSerializer.RemoveBeforeLoadLayoutHandler(AssociatedObject, BeforeLoadLayoutHandler);
		}

		private void BeforeLoadLayoutHandler(object sender, BeforeLoadLayoutEventArgs e)
		{
			var associatedObject = ((DependencyObject)sender);
			if (GetResetLayoutByNewVersion(associatedObject))
			{
				// Example: a layout saved with version 1 and loaded while the element's version is
				// 2 gives Allow false; when the flag is off, Allow is left unchanged.
				e.Allow = e.RestoredVersion == DXSerializer.GetLayoutVersion(associatedObject);
			}
		}

		string ILayoutSerializationService.Serialize()
		{
			//Делаем полную сериализацию ключей для сохранения указанной версии
			return SerializationHelper.SerializeToString(s => DXSerializer.Serialize(AssociatedObject,s, AssociatedObject.GetType().Name, new DXOptionsLayout() {LayoutVersion = DXSerializer.GetLayoutVersion(AssociatedObject), AcceptNestedObjects = AcceptNestedObjects.IgnoreChildrenOfDisabledObjects }));
		}

		void ILayoutSerializationService.Deserialize(string layout)
		{
			DeserializeLayout(AssociatedObject, layout);
		}

		private static void DeserializeLayout(DependencyObject associatedObject, string layoutString)
		{
			if (string.IsNullOrWhiteSpace(layoutString)) return;
			// Uses the same application name (the element's type name) and the same options as
			// Serialize, so strings written by Serialize can be read back here.
			SerializationHelper.DeserializeFromString(layoutString, s => DXSerializer.Deserialize(associatedObject, s, associatedObject.GetType().Name, new DXOptionsLayout() { LayoutVersion = DXSerializer.GetLayoutVersion(associatedObject), AcceptNestedObjects = AcceptNestedObjects.IgnoreChildrenOfDisabledObjects}));
		}
	}
}
