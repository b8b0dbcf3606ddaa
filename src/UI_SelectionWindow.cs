/*
 * Lets the player step through avatar eye or pattern choices, keeping a ring menu, a preview icon
 * and the avatar customizer in step. MStart copies each ring button's texture into m_selections,
 * so one index refers to the same position in ringButtons, m_selections and the chart's defs. A
 * coroutine waits until the avatar viewer and its info exist, then applies selection 0. Next,
 * previous and the fixed ring-button handlers all end in SetSelection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_SelectionWindow : ManagedBehaviour
{
    public UITexture m_icon;
    /// <summary>
    /// Filled from ringButtonTextures in MStart, appended after any entries assigned in the editor.
    /// </summary>
    public List<Texture> m_selections = new List<Texture>();
    private int m_currentSelection = 0;
	public UITweener m_selectTween;
	
	/// <summary>
	/// False until the first SetSelection with an icon, so the initial selection does not play the
	/// select tween.
	/// </summary>
	private bool init = false;
	
	public enum SelectionType
	{
		Eyes,
		Patterns,
	}
	public SelectionType selectionType;
	
	public FENSANOR.NGUI.UIRingMenu ringMenu;
	public GameObject[] ringButtons;
	public UITexture[] ringButtonTextures;
	

	public override void MStart()
	{
		base.MStart();
		
		for( int i = 0; i <= ringButtonTextures.Length-1; i++ )
		{
			m_selections.Add( ringButtonTextures[i].mainTexture );
		}
		
		GCR.instance.StartCoroutine(InitViewer());
	}
	
	private IEnumerator InitViewer()
	{
		// Polls once per frame until the avatar viewer and its avatar info exist, before any
		// choice is applied to the avatar.
		while( UI_AvatarViewer.instance == null || UI_AvatarViewer.instance.avatarInfo == null )
		{
			yield return null;
		}

		// Both selection types start at index 0.
		if (selectionType == SelectionType.Patterns)
		{
			m_currentSelection = 0;
			SetSelection(m_currentSelection);
		}

		if (selectionType == SelectionType.Eyes)
		{
			m_currentSelection = 0;
			SetSelection(m_currentSelection);
		}
	}
	
	public override void MUpdate()
	{
		base.MUpdate();
		
		if( ringMenu != null && m_icon != null)
		{
			// Hides the preview icon while the ring menu is open and shows it once the menu
			// closes.
			SharedUtils.SetActiveUI( m_icon.gameObject, !ringMenu.IsOpen );
		}
	}

    public void BtnClicked_Next()
    {
		// Wraps from the last index to 0; with 4 selections, 3 goes to 0.
		if( m_currentSelection >= m_selections.Count-1 ) 
		{
			m_currentSelection = 0;
		}
		else
		{
			m_currentSelection++;
		}
		
		SetSelection(m_currentSelection);
    }

    public void BtnClicked_Prev()
    {
		// Wraps from 0 to Count-1; with 4 selections, 0 goes to 3.
		if( m_currentSelection <= 0 ) 
		{
			m_currentSelection = m_selections.Count-1;
		}
		else
		{
			m_currentSelection--;
		}

		SetSelection(m_currentSelection);
    }
	
    public void SetSelection( int inSelection )
    {
		// The index must be valid for ringButtons, m_selections and the chart alike; its range is
		// not checked here.
		ringMenu.SetSelectionFromWindow(ringButtons[inSelection]);
		
		if (m_icon != null)
		{
	        // A null texture leaves the previous icon in place.
	        if (m_selections[inSelection] != null)
	        {
	            m_icon.mainTexture = m_selections[inSelection];
	            m_icon.MakePixelPerfect();
	        }
			
			// The tween restarts on each change made while the ring menu is closed, except the
			// first one.
			if( ringMenu.IsOpen == false && init == true )
			{
				m_selectTween.ResetToBeginning();
				m_selectTween.PlayForward();
			}
	
			// Updated here only when an icon exists, so ring-button clicks keep Next and Prev in
			// step only in that case.
			m_currentSelection = inSelection;
			
			init = true;
		}
		
		if (selectionType == SelectionType.Patterns)
		{
			// The selection index doubles as the chart index, so ring button order must match the
			// chart's def order.
			AvatarPatternDef patternDef = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.GetDefWithIndex(inSelection);
			UI_AvatarCustomizer.instance.SetPattern( patternDef.bundleID );
		}
		
		if (selectionType == SelectionType.Eyes)
		{
			AvatarEyeDef eyeDef = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.GetDefWithIndex(inSelection);
			UI_AvatarCustomizer.instance.SetEyes( eyeDef.bundleID );
		}
	}

	/// <summary>
	/// Fixed-index handlers for ring buttons 0 to 15; each forwards its index to SetSelection.
	/// </summary>
	public void BtnClicked_00()
	{
		SetSelection( 0 );
	}

	public void BtnClicked_01()
	{
		SetSelection( 1 );
	}

	public void BtnClicked_02()
	{
		SetSelection( 2 );
	}

	public void BtnClicked_03()
	{
		SetSelection( 3 );
	}

	public void BtnClicked_04()
	{
		SetSelection( 4 );
	}

	public void BtnClicked_05()
	{
		SetSelection( 5 );
	}

	public void BtnClicked_06()
	{
		SetSelection( 6 );
	}

	public void BtnClicked_07()
	{
		SetSelection( 7 );
	}

	public void BtnClicked_08()
	{
		SetSelection( 8 );
	}

	public void BtnClicked_09()
	{
		SetSelection( 9 );
	}
    
	public void BtnClicked_10()
	{
		SetSelection(10);
	}

	public void BtnClicked_11()
	{
		SetSelection(11);
	}

	public void BtnClicked_12()
	{
		SetSelection(12);
	}

	public void BtnClicked_13()
	{
		SetSelection(13);
	}
    
	public void BtnClicked_14()
	{
		SetSelection(14);
	}

	public void BtnClicked_15()
	{
		SetSelection(15);
	}

}
