using System;
using System.IO;
using Xunit;

namespace Program.Tests {
/// <summary>Runs every game test in one collection: from the repository root, with preferences in a temp folder.</summary>
[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

public class GameFixture {
    public GameFixture() {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Program.csproj"))) dir = dir.Parent;
        Environment.CurrentDirectory = dir.FullName;
        Environment.SetEnvironmentVariable("PROGRAM_DATA_DIR", Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N")));
    }
}
}
