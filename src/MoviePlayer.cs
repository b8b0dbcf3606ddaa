using System.Collections;
using UnityEngine;

/// <summary>
/// A movie screen in a level: its floating button (UI_MoviePlayer) plays the movie of the movie
/// def movieDefID. The static PlayMovie plays any movie, e.g. a bundle's video in the purchase
/// details.
/// </summary>
public partial class MoviePlayer : ManagedBehaviour
{
	[RootSelector("Movie", "MovieChartData", false, false)]
	public string movieDefID;

	public UI_MoviePlayer uiMoviePlayer;

	public override void MStart()
	{
		base.MStart();
		uiMoviePlayer.Setup(this);
	}

	/// <summary>
	/// Plays this screen's movie, from its web address.
	/// </summary>
	public void PlayMovie()
	{
		MovieDef def = ChartDataObject<MovieDef, MovieChartData>.GetDefWithDefID(movieDefID);
		StartCoroutine(PlayMovie(def.url, true));
	}

	/// <summary>
	/// Hands the movie to the device's player at the end of this frame: inPath is a web address
	/// when inIsURL, else a file among the streaming assets.
	/// </summary>
	public static IEnumerator PlayMovie(string inPath, bool inIsURL)
	{
		yield return new WaitForEndOfFrame();
		Application.OpenURL(inIsURL ? inPath : "file://" + Application.streamingAssetsPath + "/" + inPath);
	}
}
