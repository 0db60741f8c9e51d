/// <summary>
/// The characters' motion lists, by motion id.
/// </summary>
public class daCharaMotion
{
	public CharaMotionList[] list = new CharaMotionList[0];

	public CharaMotionList Get(int motionId)
	{
		foreach( CharaMotionList motion in list )
		{
			if( motion._motionID == motionId )
			{
				return motion;
			}
		}
		return null;
	}
}
