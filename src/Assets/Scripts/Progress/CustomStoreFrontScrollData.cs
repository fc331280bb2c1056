/// <summary>
/// Resolves the free status of a pack through PackDefinition.
/// </summary>
public class CustomStoreFrontScrollData : StoreFrontScrollData
{

    /// <summary>
    /// Free status comes from the PackDefinition singleton.
    /// </summary>
    protected override bool IsPackFree(string packName)
    {
        return PackDefinition.Instance.IsPackFree(packName);
    }
}
