using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class ComponentView : UserControl
{
	private bool wmw;

	[GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
	[DebuggerNonUserCode]
	public void InitializeComponent()
	{
		if (!wmw)
		{
			wmw = true;
			Uri resourceLocator = new Uri(EmbeddedStringLoader.Lookup(1805278396), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	public ComponentView()
	{
		InitializeComponent();
	}
}
