/*
 * Checks the two readers behind Create JSON against small files written to a fresh temporary
 * folder: Xml.ParseProperties for requirement XML, and SharedParameter.GetSharedParameters for a
 * tab-separated shared parameter file. Each test builds its folder with FolderWith, which puts one
 * file in a "sub" folder, so both readers are expected to look below the folder they are given.
 * The XML tests open Tower.rvt in a Session before parsing, and the session is disposed when each
 * test ends.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using PropertiesTool.Core;
using Xunit;

namespace PropertiesTool.Tests;

/// <summary>
///     The rules of the two readers that Create JSON rests on.
/// </summary>
public class XmlRulesTests
{
    private static string FolderWith(string name, string content)
    {
        // The GUID in N form (32 hex digits, no dashes) gives each call its own folder, so tests
        // running side by side don't share files.
        var folder = Path.Combine(Path.GetTempPath(), "XmlRules" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "sub", name), content);
        return folder;
    }

    [Fact]
    public void ParsePropertiesMergesAnOwnerAndPhaseOnceAndAddsClassificationCode()
    {
        // The copied Architecture.xml supplies the OST_Floors and OST_Walls entries, the Slabs and
        // Walls classifications and the Phase Created property expected below. Doors.xml, written
        // at the top level rather than in "sub", adds only OST_Doors, Openings, Fire Rating and
        // Colour.
        var folder = FolderWith("Architecture.xml", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "CreateJson", "Architecture.xml")));
        File.WriteAllText(Path.Combine(folder, "Doors.xml"), """
            <Requirements>
              <ExchangeRequirements><ExchangeRequirement owner="Architecture" phase_code="Design" /></ExchangeRequirements>
              <PropertyDefinitionGroup>
                <Name><Revit>Other</Revit></Name>
                <PropertyDefinitions>
                  <PropertyDefinition>
                    <Name><Revit>Fire Rating</Revit></Name>
                    <ValueDescriptor><SingleValueDescriptor><ValueType>IFC_LABEL</ValueType></SingleValueDescriptor></ValueDescriptor>
                    <Availability><AvailabilityItems>
                      <AvailabilityItem><CategoryId pvalue="Openings">OST_Doors</CategoryId><BIMQ>Openings</BIMQ></AvailabilityItem>
                    </AvailabilityItems></Availability>
                  </PropertyDefinition>
                  <PropertyDefinition>
                    <Name><Revit>Colour</Revit></Name>
                    <ValueDescriptor><EnumerationValueDescriptor>
                      <SingleValueDescriptor><ValueType>IFC_LABEL</ValueType></SingleValueDescriptor>
                      <Values><Entry><Value><Variant><Value>Red</Value></Variant></Value></Entry></Values>
                    </EnumerationValueDescriptor></ValueDescriptor>
                  </PropertyDefinition>
                </PropertyDefinitions>
              </PropertyDefinitionGroup>
            </Requirements>
            """);
        // The model is opened before parsing, and the category set checked below holds Revit
        // Category objects.
        using var session = new Session();
        session.Host.Open("Tower.rvt");

        var data = Xml.ParseProperties(folder);

        // Colour has no availability, so it is not kept.
        Assert.Equal(["ClassificationCode", "Fire Rating", "Phase Created"], data.Properties.Select(p => p.Name).OrderBy(n => n));
        var fireRating = data.Properties.Single(p => p.Name == "Fire Rating");
        // Fire Rating comes from both files under one owner and phase, so it is expected as a
        // single phase entry whose categories merge the doors from Doors.xml with the floors and
        // walls from the fixture.
        var design = Assert.Single(fireRating.PhaseResponsables);
        Assert.Equal(["OST_Doors", "OST_Floors", "OST_Walls"], design.Categorie.OrderBy(c => c));
        Assert.Equal(["Openings", "Slabs", "Walls"], design.Classification.OrderBy(c => c));
        // Each property's category set holds its own categories only.
        Assert.Equal(["Walls"], data.Properties.Single(p => p.Name == "Phase Created").Categories.Cast<Category>().Select(c => c.Name));
        // Every category that carries a classification appears here: OST_Doors from Doors.xml, and
        // OST_Floors and OST_Walls from the fixture.
        var classified = data.Classifications.Select(c => c.Name).OrderBy(c => c).ToList();
        Assert.Equal(["OST_Doors", "OST_Floors", "OST_Walls"], classified);
        // The generated ClassificationCode property lists exactly the classified categories.
        Assert.Equal(classified, data.Properties.Single(p => p.Name == "ClassificationCode").ListCategories.OrderBy(c => c));
    }

    [Fact]
    public void ParsePropertiesReadsAPropertyWithoutValueTypeOrPvalue()
    {
        // Width is classified by its BIMQ text when first seen; its second item has neither BIMQ nor pvalue.
        const string group = """
              <PropertyDefinitionGroup>
                <Name><Revit>Dimensions</Revit></Name>
                <PropertyDefinitions><PropertyDefinition>
                  <Name><Revit>Width</Revit></Name>
                  <Availability><AvailabilityItems>{0}</AvailabilityItems></Availability>
                </PropertyDefinition></PropertyDefinitions>
              </PropertyDefinitionGroup>
            """;
        // The same Width property appears in two groups. The first group gives OST_Floors with
        // BIMQ Slabs; the second gives OST_Walls with no BIMQ and no pvalue, and neither group has
        // a ValueDescriptor.
        var folder = FolderWith("Width.xml", "<Requirements><ExchangeRequirements><ExchangeRequirement owner=\"Structure\" phase_code=\"Design\" /></ExchangeRequirements>" +
                                             string.Format(group, "<AvailabilityItem><CategoryId>OST_Floors</CategoryId><BIMQ>Slabs</BIMQ></AvailabilityItem>") +
                                             string.Format(group, "<AvailabilityItem><CategoryId>OST_Walls</CategoryId></AvailabilityItem>") + "</Requirements>");
        using var session = new Session();
        session.Host.Open("Tower.rvt");

        var data = Xml.ParseProperties(folder);

        // Only the Floors item has BIMQ text, so the Walls item adds no classification.
        var classification = Assert.Single(data.Classifications);
        Assert.Equal(("OST_Floors", "Slabs"), (classification.Name, Assert.Single(classification.Classification)));
        // This list is compared unsorted, so the categories are expected in the order they are
        // first met: floors, then walls.
        Assert.Equal(["OST_Floors", "OST_Walls"], data.Properties.Single(p => p.Name == "Width").ListCategories);
    }

    [Fact]
    public void GetSharedParametersReadsOnlyParamLinesWithTheirGroupAndFlags()
    {
        // The # comment line, the * header lines and the GROUP lines must not become parameters.
        // GROUP 2 is named Fire, and the PARAM line points to it through its GROUP column.
        var folder = FolderWith("Shared.txt", "# header\n*GROUP\tID\tNAME\nGROUP\t1\tBIMids\nGROUP\t2\tFire\n" +
                                              "*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\n" +
                                              "PARAM\t3d2f6b1c-8a4e-4f7b-9c21-5e6a7b8c9d01\tFire Rating\tTEXT\t\t2\t0\tFire resistance\t1\n");

        var parameter = Assert.Single(SharedParameter.GetSharedParameters(folder));

        // Group holds the group's name, not its id 2.
        Assert.Equal(("3d2f6b1c-8a4e-4f7b-9c21-5e6a7b8c9d01", "Fire Rating", "TEXT", "Fire", "Fire resistance"),
            (parameter.Guid, parameter.Name, parameter.Type, parameter.Group, parameter.Description));
        // VISIBLE 0 reads as false and USERMODIFIABLE 1 reads as true.
        Assert.False(parameter.IsVisible);
        Assert.True(parameter.IsModifiable);
    }
}
