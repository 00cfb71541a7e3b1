/*
 * Migrates a legacy SQLite database file found under the root settings path. When the file exists,
 * it is opened through a database manager that is handed to the storage, and the file is then
 * renamed to a backup. Both exits return true.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using OBVENO.DataFeedsCore.Database;
using LinqToDB.DataProvider.SQLite;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Providers.Interfaces;

internal static class DatabaseMigrationExtensions {
    public static string GetRootSettingsPath(this PathProvider store) => ((IAppDataPathProvider<PlatformPaths>)store).GetPath(PlatformPaths.RootSettings, "ColorsPresets.db", true);

    public static bool MigrateDatabase(this IDataStorage storage, PathProvider store)
    {
        var oldPath = GetRootSettingsPath(store);
        if (!File.Exists(oldPath))
            return true;

        var dbPath = oldPath;
        // Only the connection string gets the extended-length prefix; dbPath keeps the plain path
        // for the later file move.
        if (!oldPath.StartsWith("\\\\?\\"))
            oldPath = "\\\\?\\" + oldPath;

        using IDatabaseManager db = new DatabaseManager(LinqToDB.Data.DataConnection.GetDataProvider("SQLite.MS"), "Data Source=" + oldPath);
        db.Initialize();
        storage.SetDatabaseManager(db);

        // Any backup left by an earlier run is deleted first, because File.Move throws when the
        // target exists.
        var fileInfo = Path.ChangeExtension(dbPath, "compatibility-backup");
        if (File.Exists(fileInfo))
            File.Delete(fileInfo);

        File.Move(dbPath, fileInfo);

        return true;
    }
}
