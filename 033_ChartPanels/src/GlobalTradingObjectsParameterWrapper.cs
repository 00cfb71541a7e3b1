/*
 * Saves and restores the drawing objects of a shared store as part of workspace settings. Saving
 * copies the store's current objects into a new settings object, and loading feeds saved objects
 * back into the same store.
 */
using BRARIVIA.Docking.ViewModels.Workspaces;

using BRARIVIA.Platform.Settings.Charting;

using System;
using System.Linq;

using Utils.ValidationAttributes;

[PublicAPI]
sealed class GlobalTradingObjectsParameterWrapper : ExtendedWorkspaceParameterWrapperBase<GlobalTradingObjectsSettings> {
    readonly IDrawingObjectStore drawingObjectStore;

    public GlobalTradingObjectsParameterWrapper( IDrawingObjectStore store ) {
        if ( store == null ) {
            throw new ArgumentNullException( EmbeddedStringLoader.Lookup( 1805375453 ) );
        }

        drawingObjectStore = store;
    }

    protected override GlobalTradingObjectsSettings GetParameter( [NotNull] WorkspaceViewModel workspace ) {
        // ToArray takes a snapshot, so later changes to the store do not alter settings already
        // produced.
        var drawingObjects = drawingObjectStore.GetDrawingObjects().ToArray();
        return new GlobalTradingObjectsSettings() {
            DrawingObjects = drawingObjects,
        };

    }
    protected override void LoadParameter( [NotNull] GlobalTradingObjectsSettings settings, [NotNull] WorkspaceViewModel workspace ) {
        // Settings without a list leave the store unchanged, and loading adds to whatever the
        // store already holds.
        if ( settings.DrawingObjects != null ) {
            drawingObjectStore.AddRange( settings.DrawingObjects );
        }
    }
}
