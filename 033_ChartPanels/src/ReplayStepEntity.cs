/*
 * Immutable entity holding one replay step and its progress value, always reported as the
 * ReplayProgress entity type.
 */
#nullable enable
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.DataFeedManager.Replay;

internal readonly struct ReplayStepEntity : IEntity
{
    public ReplayStepEntity(ReplaySteps step, int progress)
    {
        Step = step;
        Progress = progress;
    }

    public EntityTypes EntityType => EntityTypes.ReplayProgress;

    public ReplaySteps Step { get; }

    public int Progress { get; }
}
