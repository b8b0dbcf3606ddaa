/*
 * Window entries whose only field is a preload type, cast from the int in the "Preload" column.
 */
using System;

[Serializable]
public class WindowDef : BaseDef {
	
	public PreloadType preloadType;
	
	public override void LoadEntry() {
		base.LoadEntry ();	
		preloadType = (PreloadType)LoadInt ("Preload");
	}
}

public class WindowChartData : ChartDataObject<WindowDef, WindowChartData>
{
}
