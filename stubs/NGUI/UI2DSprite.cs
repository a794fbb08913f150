// Stand-in for NGUI's UI2DSprite: a widget showing a Unity sprite; the game sets only its fill (UIBasicSprite).
public class UI2DSprite : UIBasicSprite
{
}
