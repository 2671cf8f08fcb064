/*
 * Serializable grouping of a classification with its sub-classifications and category names; all
 * three properties start as empty instances, not null.
 */
using PropertiesTool.ViewModels.Objects;
using System;
using System.Collections.Generic;

namespace PropertiesTool.Schemes;

[Serializable]
public class ClassificationSchema
{
    public ClassificationInfo ClassificationInfo { get; set; } = new();
    public List<SubClassificationInfo> SubClassificationInfo { get; set; } = new();
    public List<string> Categories { get; set; } = new();
}
