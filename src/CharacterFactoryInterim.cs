// Interim, for the build only: CharacterFactory.cs (first commit) holds the real CheckValidate but
// stays out of the build until the battle classes are in; charaInfo.cs calls it. Delete this file
// when CharacterFactory.cs comes into the build.
public class CharacterFactory
{
	public static bool CheckValidate(charaParameter cp)
	{
		return true;
	}
}
