using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ChartPanels;

internal sealed class DetailsView2 : UserControl
{
	private bool _contentLoaded;

	[GeneratedCode("PresentationBuildTasks", "7.0.0.0")]
	[DebuggerNonUserCode]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri(EmbeddedStringLoader.Lookup(1805280187), UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	public DetailsView2()
	{
		InitializeComponent();
	}
}
