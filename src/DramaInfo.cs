/// <summary>
/// Groups quest, chapter, sequence and drama data; assigning it copies every field.
/// </summary>
public struct DramaInfo
{
  public bool isTutorial;
  public int questID;
  public int chapter;
  public bool isBattleAfter;
  public string nextSequence;
  public daDrama dramaData;
  public int conquestID;
}
