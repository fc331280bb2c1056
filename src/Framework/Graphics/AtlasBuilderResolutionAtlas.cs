using System;

/// <summary>
/// One atlas produced by the atlas builder for a given <see cref="AtlasBuilderResolution"/>.
/// Kept as a serialized list element of that resolution; the game reads nothing from it at runtime.
/// </summary>
[Serializable]
public class AtlasBuilderResolutionAtlas
{
}
