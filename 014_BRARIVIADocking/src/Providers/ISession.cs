/*
 * Holds the program's active workspace with a loaded event. The setter and
 * RaiseActiveWorkspaceLoaded are separate calls.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Core;
using BRARIVIA.Core.Configuration;
using BRARIVIA.Docking.Entities;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Workspaces;
using System;
using BRARIVIA.Core.Files;
using Newtonsoft.Json;

namespace BRARIVIA.Docking.Providers
{
	public interface ISession
	{
		WorkspaceViewModel ActiveWorkspace { get; set; }
		event EventHandler ActiveWorkspaceLoaded;

		void RaiseActiveWorkspaceLoaded();
	}
}
