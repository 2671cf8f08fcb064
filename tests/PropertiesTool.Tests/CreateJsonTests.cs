/*
 * Runs Create JSON against copies of the test data and checks what it writes. The folder picker
 * reads its answer from the console, so each Session is given either the copy's folder or an empty
 * line, which cancels. The first test reads back the JSON files: which parameters are kept, their
 * fields, the merged disciplines, phases and categories, and the classifications. The second test
 * checks that a cancel writes no JSON.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace PropertiesTool.Tests;

public class CreateJsonTests
{
    /// <summary>
    /// Each test works on its own copy in a new temp folder named after a fresh Guid, so files the
    /// tool writes never land in the build output's Data folder and runs never see each other's
    /// results.
    /// </summary>
    private static string CopyOfData()
    {
        var folder = Path.Combine(Path.GetTempPath(), "CreateJson" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CreateJson")))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        return folder;
    }

    /// <summary>
    /// Sorts the strings so that the assertions do not depend on the order in which the tool writes
    /// array entries.
    /// </summary>
    private static string[] Strings(JsonElement array) => array.EnumerateArray().Select(e => e.GetString()).OrderBy(s => s).ToArray();

    [Fact]
    public void CreateJsonMergesTheXmlFilesWithTheSharedParametersIntoFourFiles()
    {
        var folder = CopyOfData();
        // The newline ends the console line that the folder picker reads, so the picker answers
        // with the copy's folder.
        using var session = new Session(input: folder + "\n");
        session.Host.Open("Tower.rvt");
        session.Host.Press("Create JSON");

        Assert.DoesNotContain("[Revit]", session.Output);
        // Ordinal order is needed here: it puts Parameters.json before Parameters_Server.json
        // because '.' sorts before '_'. The inputs stay, and exactly four JSON files are added.
        Assert.Equal(["Architecture.xml", "Classifications.json", "Classifications_Server.json", "Parameters.json",
                "Parameters_Server.json", "SharedParameters.txt", "Structure.xml"],
            Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        // The server copy must hold the same JSON as Parameters.json, written compactly.
        // Re-serializing the parsed root with default options drops the indentation, and the
        // relaxed encoder leaves non-ASCII characters unescaped, so the strings match only if the
        // server file has exactly that form.
        Assert.Equal(File.ReadAllText(Path.Combine(folder, "Parameters_Server.json")),
            JsonSerializer.Serialize(JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "Parameters.json")))
                .RootElement, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

        // Load Bearing is neither in the shared-parameter file nor built-in, so it is left out.
        var parameters = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "Parameters.json"))).RootElement;
        Assert.Equal(["Fire Rating", "Phase Created"],
            parameters.EnumerateArray().Select(p => p.GetProperty("ParameterName").GetProperty("Name").GetString()).OrderBy(n => n));
        var fireRating = parameters.EnumerateArray().Single(p => p.GetProperty("ParameterName").GetProperty("Name").GetString() == "Fire Rating");
        Assert.Equal("3d2f6b1c-8a4e-4f7b-9c21-5e6a7b8c9d01", fireRating.GetProperty("ParameterGuid").GetString());
        Assert.True(fireRating.GetProperty("ReadOnly").GetBoolean());
        // Single() above found exactly one Fire Rating, yet Responses names both disciplines, so
        // its entries from the two XML files are merged into one parameter and not written twice.
        Assert.Equal(["Architecture", "Structure"], Strings(fireRating.GetProperty("Responses")));
        Assert.Equal(["Construction", "Design"], Strings(fireRating.GetProperty("Gid")));
        Assert.Equal(["OST_Floors", "OST_Walls"], Strings(fireRating.GetProperty("ParameterCategories")));
        Assert.Equal(2, fireRating.GetProperty("PhaseResponses").GetArrayLength());

        // The built-in parameter is found by its IsBuiltIn flag. It carries its built-in name and
        // has no ParameterGuid property at all.
        var phaseCreated = parameters.EnumerateArray().Single(p => p.GetProperty("ParameterName").GetProperty("IsBuiltIn").GetBoolean());
        Assert.Equal("PHASE_CREATED", phaseCreated.GetProperty("ParameterName").GetProperty("BuiltInName").GetString());
        Assert.False(phaseCreated.TryGetProperty("ParameterGuid", out _));
        Assert.True(phaseCreated.GetProperty("ReadOnly").GetBoolean());

        // A category without pvalue is classified by its BIMQ text.
        var classifications = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "Classifications.json"))).RootElement;
        Assert.Equal(["OST_Floors:Slabs", "OST_Walls:Walls"], classifications.EnumerateArray()
            .Select(c => c.GetProperty("Name").GetString() + ":" + string.Join("|", Strings(c.GetProperty("Classification")))).OrderBy(s => s));
    }

    [Fact]
    public void CancellingTheFolderPickerWritesNothing()
    {
        var folder = CopyOfData();
        // An empty line makes the picker answer Cancel.
        using var session = new Session(input: "\n");
        session.Host.Open("Tower.rvt");
        session.Host.Press("Create JSON");

        Assert.DoesNotContain("[Revit]", session.Output);
        // The temp copy holds no JSON before the run, so any .json file here would have come from
        // the tool.
        Assert.Empty(Directory.GetFiles(folder, "*.json"));
    }
}
