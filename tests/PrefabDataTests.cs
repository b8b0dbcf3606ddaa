/*
 * Tests how prefabs and bundled data come out. Loading a window must raise no exception and show
 * its model at scale one. A text bundle has to give lists, nested fields, child paths, concrete
 * types, references to other assets, inherited entries and a clear error for an unknown field.
 * Templates and sub-windows stay inactive and separate, and instantiated copies keep references
 * into themselves.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

public class PrefabDataTests
{
	[Fact]
	public void TheLoadingScreenOpensWithItsModelAndNoException()
	{
		TestGame.Start();
		List<string> exceptions = new List<string>();
		// Collects only log entries of type Exception, since the download and open may log other
		// messages.
		Action<string, LogType> onLog = (text, type) => { if (type == LogType.Exception) exceptions.Add(text); };
		Debug.logMessageReceived += onLog;
		try
		{
			UI_Window_Loading.DownloadAndOpen();
			Program.Step(30);
		}
		finally
		{
			Debug.logMessageReceived -= onLog;
		}

		Assert.Empty(exceptions);
		Assert.Equal("Model", UI_Window_Loading.instance.activeModel.name);
		Assert.Equal(Vector3.one, UI_Window_Loading.instance.activeModel.transform.localScale);
	}

	[Fact]
	public void BundledDataGivesListsNestedValuesConcreteTypesChildrenAndOtherAssets()
	{
		// Each unindented line starts an asset. Tab lines set fields: "[] =" sizes a list, "->"
		// points at a child path, "Path:Component.field" sets a field on that child, "=>" refers
		// to another asset, ": Type" picks the concrete type and "+" copies another entry.
		AssetBundle bundle = AssetBundle.LoadFromMemory(Encoding.UTF8.GetBytes(
			"Other\nUI_Window_Loading\n\tmodelInfo[] = 2\n\tmodelInfo[1].scaleMax = 2.5\n\tmodelInfo[1].model -> Models/Second\n"
			+ "\tmodelInfo[1].tweenScale -> Models/Second\n\tModels/Second:UILabel.text = the second one\n\tgroupFact => Other\n"
			+ "UI_SelectionWindow\n\tm_selectTween : TweenScale\nBroken\n\t+ UI_SelectionWindow\n\tno_such_field = 1\n"));

		UI_Window_Loading loading = bundle.LoadAsset<UI_Window_Loading>("UI_Window_Loading");
		Assert.Equal(2, loading.modelInfo.Count);
		// Element 0 is not named in the text, yet it still has a tweenScale.
		Assert.NotNull(loading.modelInfo[0].tweenScale);
		Assert.Equal(2.5f, loading.modelInfo[1].scaleMax);
		GameObject second = loading.modelInfo[1].model;
		Assert.Same(second, loading.modelInfo[1].tweenScale.gameObject);
		Assert.Equal("Models", second.transform.parent.name);
		Assert.Equal("the second one", second.GetComponent<UILabel>().text);
		Assert.NotSame(second, loading.modelInfo[0].model);
		Assert.Equal("Other", loading.groupFact.name);
		// An asset referred to with "=>" has no parent and is inactive.
		Assert.Null(loading.groupFact.transform.parent);
		Assert.False(loading.groupFact.activeInHierarchy);

		Assert.IsType<TweenScale>(bundle.LoadAsset<UI_SelectionWindow>("UI_SelectionWindow").m_selectTween);
		FormatException error = Assert.Throws<FormatException>(() => bundle.LoadAsset("Broken"));
		// The unknown field fails to load, and the error quotes the failing line.
		Assert.Contains("no_such_field = 1", error.Message);
	}

	[Fact]
	public void TemplatesStayOutOfTheSceneSubWindowsAreTheirOwnAndCopiesKeepTheirSerializedParts()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_OfflineMode");
		UI_Window_OfflineMode offline = (UI_Window_OfflineMode)WindowManager.GetWindow("UI_Window_OfflineMode");
		// The item template stays inactive; the items clicked next are copies of it.
		Assert.False(offline.itemPrefab.gameObject.activeInHierarchy);
		Program.Run("click UI_Btn_OfflineModeItem.BtnClicked");
		Assert.True(WindowManager.GetWindow("UI_Window_Facts").IsOpen);

		UI_Window_JamCam jamCam = Resources.Load<UI_Window_JamCam>("UI_Window_JamCam");
		Assert.NotSame(jamCam, jamCam.windowSuccessfulSave);
		Assert.False(jamCam.windowSuccessfulSave.gameObject.activeSelf);

		UI_AvatarViewer viewer = UnityEngine.Object.Instantiate(Resources.Load<UI_AvatarViewer>("UI_AvatarViewer"));
		// In the instantiated copy, the tween's parent is the copy's own transform.
		Assert.Same(viewer.transform, viewer.cam.tween.transform.parent);
	}
}
