/*
 * Serializable FancyList item and list types that describe touchable layers and layer modes, drawn
 * through the FancyList GUI helpers.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TouchableLayer : FancyListItem
{
	/// <summary>
	/// Kept out of serialization, so the touchables in this list are never saved with the layer.
	/// </summary>
	[NonSerialized]
	public List<Touchable> registeredTouchables = new List<Touchable>();

	public override void OnGUI()
	{
		// Shows each touchable as an object field under a label, or a single notice when the list
		// is empty.
		if( registeredTouchables.Count > 0 )
		{
			ListGUILabel( "Registered Touchables:" );
		
			for ( int i = 0; i < registeredTouchables.Count; i++ )
			{
				Touchable t;
				t = registeredTouchables[i];
				ListGUIObject( string.Empty, ref t );
			}
		}
		else
		{
			ListGUILabel("No Registered Touchables");
		}
	}
}

[Serializable]
public class TouchableLayerList : FancyList<TouchableLayer>
{
	
}

[Serializable]
public class TouchableLayerModeLayerItem : FancyListItem
{
	/// <summary>
	/// Layer entries inside a mode draw only their header.
	/// </summary>
	public override bool ShowHeaderOnly()
	{
		return true;
	}
}

[Serializable]
public class TouchableLayerModeLayerList : FancyList<TouchableLayerModeLayerItem>
{
	
}

[Serializable]
public class TouchableLayerMode : FancyListItem
{
	public TouchableLayerModeLayerList layers;

	public override void OnGUI()
	{
		ListGUIFancyList<TouchableLayerModeLayerList>( "Layers", layers );
	}
}

[Serializable]
public class TouchableLayerModeList : FancyList<TouchableLayerMode>
{
}
