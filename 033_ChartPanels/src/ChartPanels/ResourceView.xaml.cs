using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace ChartPanels;

internal sealed class ResourceView : UserControl, IComponentConnector {
	private bool contentLoaded;

	public ResourceView() {
		InitializeComponent();
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target) {
		contentLoaded = true;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
	public void InitializeComponent() {
		if (!contentLoaded) {
			contentLoaded = true;
			Application.LoadComponent(this, new Uri(EmbeddedStringLoader.Lookup(1805280826), UriKind.Relative)); 
		}
	}
}
