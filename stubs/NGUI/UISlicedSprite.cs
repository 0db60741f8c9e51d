// Stands in for the NGUI library: a nine-sliced sprite.
public class UISlicedSprite : UISprite
{
}
