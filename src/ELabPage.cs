/// <summary>
/// Serializable page identifiers where IndicateCulprit aliases Suspects, so both equal 3.
/// </summary>
[System.Serializable]
public enum ELabPage
{
    Scenes = 0,
    Evidence = 1,
    AnalyzeList = 2,
    Suspects = 3,

    IndicateCulprit = Suspects,

    Map = 10,
}
