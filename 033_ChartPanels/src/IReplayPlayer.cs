/*
 * Controls a market replay, starting it for a set of contracts in a given state.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;

public interface IReplayPlayer
{
	bool AllowChangeInstrument { get; }

	bool IsConnected { get; }

	void SetAllowChangeInstrument(bool value);

	void StartReplay(HashSet<Contract> contracts, ReplayPlayerStates state);

	/// <summary>
	/// The returned handle is disposed to end the update scope.
	/// </summary>
	IDisposable BeginUpdate();
}
