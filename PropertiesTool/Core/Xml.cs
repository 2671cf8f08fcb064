/*
 * Builds the property list and category classifications from every .xml file under a folder,
 * searched recursively. In each file the ExchangeRequirements node sets the owner and phase code
 * applied to the PropertyDefinitionGroup nodes after it. The first definition of a property name
 * creates an XmlProperty. Later ones with that name, in any file, only merge in responsibles,
 * phase codes, categories and per-phase entries. Classifications go into one list, shared by all
 * files and keyed by category name. Finally a synthetic ClassificationCode property collects every
 * classified category, and each property's category names become a Revit CategorySet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using Autodesk.Revit.DB;
using PropertiesTool.ViewModels.Objects;

namespace PropertiesTool.Core;

/// <summary>
/// Result of ParseProperties, carrying the merged properties and the category classifications that
/// CreateJsonFile writes to separate files.
/// </summary>
[StructLayout(LayoutKind.Auto)]
public struct XmlData
{
   public XmlData(List<XmlProperty> properties, List<CategoryClassification> classifications)
   {
      Properties = properties;
      Classifications = classifications;
   }

   public List<CategoryClassification> Classifications { get; }
   public List<XmlProperty> Properties { get; }
}

/// <summary>
/// Being abstract it has no instances; its entry point is the static ParseProperties, the rest
/// being private helpers.
/// </summary>
internal abstract class Xml
{
   public static XmlData ParseProperties(string path)
   {
      var categoryClassifications = new List<CategoryClassification>();
      var properties = new List<XmlProperty>();
      var filteredFiles = Directory.GetFiles(path, "*.xml", SearchOption.AllDirectories);

      foreach (string file in filteredFiles)
      {
         XmlDocument xmlDocument = new XmlDocument();
         // No external resources such as DTDs are resolved while loading.
         xmlDocument.XmlResolver = null;

         xmlDocument.Load(file);
         // Reset per file, so groups placed before any ExchangeRequirements node get a null owner
         // and phase code.
         string owner = null;
         string phaseCode = null;
         // Walks the children of the document's last top-level node in order, since the
         // requirement values reach only the groups that follow them.
         foreach (XmlNode node in xmlDocument!.LastChild!.ChildNodes)
         {
            switch (node.Name)
            {
               case "ExchangeRequirements":
               {
                  // Only the first ExchangeRequirement child is read; if it or either attribute is
                  // missing, the attribute access throws.
                  XmlNode response =
                     node.SelectSingleNode(
                        "ExchangeRequirement");
                  owner = response!.Attributes!["owner"]!.Value;
                  phaseCode = response!.Attributes!["phase_code"]!.Value;
                  break;
               }
               case "PropertyDefinitionGroup":
                  NewPropertyDefinitionGroup(node, categoryClassifications, properties, owner, phaseCode);
                  break;
            }
         }
      }
      // Added after all files, so it is the only property of this name, because group parsing
      // skips XML definitions called ClassificationCode; it then receives, without duplicates, the
      // name of every category that got a classification.
      properties.Add(new XmlProperty() {
         Name = "ClassificationCode",
      });

      if (properties.Any(x => x.Name == "ClassificationCode"))
      {
         var property = properties.First(x => x.Name == "ClassificationCode");
         foreach (var category in categoryClassifications)
         {
            if (!property.ListCategories.Contains(category.Name))
            {
              property.ListCategories.Add(category.Name);
            }
         }
      }

      foreach (XmlProperty property in properties)
      {
         // Each property's set holds its own categories only.
         var categories = new List<BuiltInCategory>();
         foreach (string currentCategory in property.ListCategories)
         {
            // An unknown name fails to parse and is left out.
            if (Enum.TryParse(currentCategory, out BuiltInCategory builtCategory))
               categories.Add(builtCategory);
         }

         // CategoriesDictionary.CategorySet turns the parsed list into the Revit set stored on the
         // property.
         property.Categories = CategoriesDictionary.CategorySet(categories);
      }

      return new XmlData(properties, categoryClassifications);
   }

   /// <summary>
   /// Creates the property for the first definition of a name. It fills description, value type,
   /// enumeration choices and categories from the node, then records the current phase and
   /// responsible. It appends to properties only when an Availability/AvailabilityItems node
   /// exists; without one it returns early and nothing is kept, so a later definition with that
   /// name is handled as new.
   /// </summary>
   private static void NewPropertyDefinition
   (
      XmlNode node,
      string groupName,
      string name,
      bool builtInCheck,
      string builtinName,
      List<CategoryClassification> categoryClassifications,
      List<XmlProperty> properties,
      string responses,
      string phaseCode
   )
   {
      var property = new XmlProperty()
      {
         Name = name,
         Groupe = groupName,
         BuiltinCheck = builtInCheck
      };

      // The group parser passes an empty string for non-built-in names, so BuiltinName is then
      // empty rather than null.
      if (builtinName is not null) property.BuiltinName = builtinName;

      var xmlDescription = node.SelectSingleNode("Description");
      // An empty Description element leaves Description null.
      if (xmlDescription?.InnerText is not null && xmlDescription.InnerText != "")
         property.Description = xmlDescription.InnerText;

      XmlNode descriptorNode = node.SelectSingleNode("ValueDescriptor");
      if (descriptorNode is not null)
      {
         XmlNode enumerationNode = descriptorNode.SelectSingleNode("EnumerationValueDescriptor");
         // Enumerations read their value type under EnumerationValueDescriptor and collect each
         // Entry's Value/Variant/Value text as a choice, in document order; a plain descriptor
         // yields only the value type.
         if (enumerationNode is not null)
         {
            var xmlValueType = enumerationNode.SelectSingleNode("SingleValueDescriptor/ValueType");
            if (xmlValueType is not null) property.ValueDescriptor = xmlValueType.InnerText;

            XmlNode valuesNode = enumerationNode.SelectSingleNode("Values");
            if (valuesNode is not null)
               foreach (XmlNode entry in valuesNode.ChildNodes)
               {
                  if (entry.Name != "Entry") continue;

                  var value = entry.SelectSingleNode("Value/Variant/Value");
                  if (value is not null) property.ChoixValue.Add(value.InnerText);
               }
         }
         else
         {
            var xmlValueType = descriptorNode.SelectSingleNode("SingleValueDescriptor")
               ?.SelectSingleNode("ValueType");
            if (xmlValueType is not null) property.ValueDescriptor = xmlValueType.InnerText;
         }
      }


      XmlNode requirementNode = node.SelectSingleNode("Availability/AvailabilityItems");
      List<string> categories = new List<string>();
      List<string> classification = new List<string>();
      if (requirementNode is null)
         return;

      foreach (XmlNode child in requirementNode.ChildNodes)
      {
         XmlNode categoryIdNode;
         if (child.Name != "AvailabilityItem")
            continue;

         // BIMQ text is collected even when the item has no CategoryId, so the per-phase
         // classification list can hold codes with no matching category.
         XmlNode bimqNode = child.SelectSingleNode("BIMQ");
         if (bimqNode is not null)
            classification.Add(bimqNode.InnerText);

         categoryIdNode = child.SelectSingleNode("CategoryId");
         if (categoryIdNode is null)
            continue;

         categories.Add(categoryIdNode.InnerText);

         // A category is classified by its pvalue attribute, or else by its BIMQ text.
         if (categoryIdNode.Attributes != null && categoryIdNode.Attributes["pvalue"] != null)
         {
            // The first pvalue seen for a category creates its entry; later distinct pvalues for
            // that category are appended, so one category can carry several codes.
            if (!categoryClassifications.Any(x => x.Name == categoryIdNode.InnerText))
            {
               categoryClassifications.Add(new CategoryClassification
               {
                  Name = categoryIdNode.InnerText,
                  Classification = new List<string>
                  {
                     categoryIdNode.Attributes["pvalue"].Value
                  }
               });
            }
            else
            {
               var @class = categoryClassifications.FirstOrDefault(x => x.Name == categoryIdNode.InnerText);
               if (@class != null && !@class.Classification.Contains(categoryIdNode.Attributes["pvalue"].Value))
               {
                  @class.Classification.Add(categoryIdNode.Attributes["pvalue"].Value);
               }
            }
         }
         else if (bimqNode is not null)
            BuildClassification(bimqNode, categoryIdNode, categoryClassifications);

         // Category names are appended here without a duplicate check; the merge path in
         // NewPropertyDefinitionGroup checks before adding.
         property.ListCategories.Add(categoryIdNode.InnerText);
      }
      // The first phase entry takes the lists built above, so it holds every BIMQ code and
      // category name of this definition, repeats included.
      property.PhaseCode.Add(phaseCode);
      property.Responsable.Add(responses);
      property.PhaseResponsables.Add(new PhaseResponsable()
      {
         Name = phaseCode,
         Responsable = responses,
         Classification = classification,
         Categorie = categories
      });

      properties.Add(property);
   }

   /// <summary>
   /// Records one category's classification, using pvalue when present and BIMQ text otherwise;
   /// a category with neither is not classified.
   /// </summary>
   private static void BuildClassification(XmlNode bimq, XmlNode categoryId, List<CategoryClassification> categoryClassifications) {
      // Example: a first item for OST_Walls with pvalue A gives OST_Walls with [A]; a later item
      // with pvalue B appends B, and a repeat of A adds nothing.
      if (!categoryClassifications.Any(x => x.Name == categoryId.InnerText)) {
         if (categoryId.Attributes is not null && categoryId.Attributes["pvalue"] is not null)
            {
               categoryClassifications.Add(new CategoryClassification
               {
                  Name = categoryId.InnerText,
                  Classification = new List<string>
                  {
                     categoryId.Attributes["pvalue"].Value
                  }
               });
            } else if (bimq is not null) {
               categoryClassifications.Add(new CategoryClassification
               {
                  Name = categoryId.InnerText,
                  Classification = new List<string>
                  {
                     bimq.InnerText
                  }
               });
            }
      } else {
         var @class = categoryClassifications.FirstOrDefault(x => x.Name == categoryId.InnerText);
         // For a known category pvalue still wins, so BIMQ text is ignored whenever the attribute
         // is present.
         if (categoryId.Attributes?["pvalue"] is not null)
         {
            if (@class != null && !@class.Classification.Contains(categoryId.Attributes["pvalue"].Value))
            {
               @class.Classification.Add(categoryId.Attributes["pvalue"].Value);
            }
         } else if (@class != null && bimq is not null && !@class.Classification.Contains(bimq.InnerText))
         {
            @class.Classification.Add(bimq.InnerText);
         }
      }
   }

   /// <summary>
   /// Reads one group: its Revit name becomes the group of each new property, and each definition
   /// whose Name/Revit text exists and is not ClassificationCode is either created or merged into
   /// the existing property of that name, with responses holding the file's owner.
   /// </summary>
   private static void NewPropertyDefinitionGroup(XmlNode node, List<CategoryClassification> categoryClassifications,
      List<XmlProperty> properties, string responses, string phaseCode)
   {
      string groupName = string.Empty;

      var nameNode = node.SelectSingleNode("Name");
      // A group without a Name node contributes nothing.
      if (nameNode is null)
         return;

      var xmlGroupName = nameNode.SelectSingleNode("Revit");
      if (xmlGroupName is not null) groupName = xmlGroupName.InnerText;

      var xmlProperty = node.SelectSingleNode("PropertyDefinitions");

      if (xmlProperty is not null)
      {
         foreach (XmlNode child in xmlProperty.ChildNodes)
         {
            var propertyName = child.SelectSingleNode("Name");

            var xmlName = propertyName?.SelectSingleNode("Revit");

            if (xmlName is null || xmlName.InnerText == "ClassificationCode")
               continue;

            // Lookup is by exact name over all properties kept so far, across files; a first
            // occurrence takes the creation path.
            if (properties.All(x => x.Name != xmlName.InnerText))
            {
               string name = xmlName.InnerText;
               bool builtInCheck = false;
               string builtinName = string.Empty;

               // A built_in attribute of exactly "true" marks a Revit built-in parameter whose id
               // attribute supplies BuiltinName, which JsonCreator uses to emit it when no shared
               // parameter matches.
               if (xmlName.Attributes is not null && xmlName.Attributes["built_in"] is not null &&
                   xmlName.Attributes["built_in"].Value == "true")
               {
                  builtInCheck = true;
                  builtinName = xmlName.Attributes["id"].Value;
               }

               NewPropertyDefinition(child, groupName, name, builtInCheck, builtinName, categoryClassifications,
                  properties, responses, phaseCode);
            }
            else
            {
               // Merging keeps the first definition's description, value type, choices and group;
               // only responsibles, phase codes, categories and classifications grow. Example: a
               // property seen with phase P1 by owner O1, then P2 by O1, ends with Responsable
               // [O1], PhaseCode [P1, P2] and two per-phase entries.
               var property = properties.First(x => x.Name == xmlName.InnerText);
               if (!property.Responsable.Contains(responses))
               {
                  property.Responsable.Add(responses);
               }

               if (!property.PhaseCode.Contains(phaseCode))
               {
                  property.PhaseCode.Add(phaseCode);
               }

               XmlNode requirementNode = child.SelectSingleNode("Availability/AvailabilityItems");
               List<string> classification = new List<string>();
               List<string> categorie = new List<string>();
               if (requirementNode is not null)
               {
                  foreach (XmlNode item in requirementNode.ChildNodes)
                  {
                     if (item.Name != "AvailabilityItem")
                        continue;

                     XmlNode bimCategory = item.SelectSingleNode("BIMQ");
                     if (bimCategory is not null && !classification.Contains(bimCategory.InnerText))
                        classification.Add(bimCategory.InnerText);

                     XmlNode categoryNode = item.SelectSingleNode("CategoryId");
                     if (categoryNode is not null && !property.ListCategories.Contains(categoryNode.InnerText))
                        property.ListCategories.Add(categoryNode.InnerText);

                     if (categoryNode is not null && !categorie.Contains(categoryNode.InnerText))
                        categorie.Add(categoryNode.InnerText);

                     // Unlike the creation path, every category here goes through
                     // BuildClassification, with a null BIMQ node when the item has none.
                     if (categoryNode is not null)
                        BuildClassification(bimCategory, categoryNode, categoryClassifications);
                  }
               }

               // Per-phase entries are keyed by the phase code and responsible pair; a repeated
               // pair unions its codes and categories into the existing entry.
               if (property.PhaseResponsables.Any(x => x.Name == phaseCode && x.Responsable == responses))
               {
                  var phase = property.PhaseResponsables.FirstOrDefault(x =>
                     x.Name == phaseCode && x.Responsable == responses);

                  foreach (var bimCategory in classification)
                  {
                     if (phase != null && !phase.Classification.Contains(bimCategory))
                        phase.Classification.Add(bimCategory);
                  }
               
                  foreach (var categoryName in categorie)
                  {
                     if (phase != null && !phase.Categorie.Contains(categoryName))
                        phase.Categorie.Add(categoryName);
                  }
               }
               else
               {
                  property.PhaseResponsables.Add(new PhaseResponsable()
                  {
                     Name = phaseCode,
                     Responsable = responses,
                     Classification = classification,
                     Categorie = categorie
                  });
               }
            }
         }
      }
   }
}
