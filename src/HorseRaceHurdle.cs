/*
 * Holds one hurdle's type, class, width and x position, all set together by its constructor.
 */
using UnityEngine;

public class HorseRaceHurdle : MonoBehaviour 
{
	public int _type;
	public int _class;
	public int _width;
	public int _x;
	
	public HorseRaceHurdle(int inType, int inClass, int inWidth, int inX)
	{
		_type = inType;
		_class = inClass;
		_width = inWidth;
		_x = inX;
	}
}
