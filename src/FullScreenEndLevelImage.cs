using UnityEngine;

/// <summary>
/// Full screen popup that displays a title, a content text and an optional link to a web page.
/// </summary>
public class FullScreenEndLevelImage : UIWindow
{ 	
	const string kResourcePath = "UIWindow/FullScreenEndLevelImage";

	[SerializeField] private UILabel _titleLabel;
	[SerializeField] private UILabel _contentLabel;
	[SerializeField] private ShowWebPageButton _urlButton;
	[SerializeField] private UILabel _urlLabel;
	
	protected static FullScreenEndLevelImage _instance = null;	
	/// <summary>
	/// The window is created from the resource on first access. IsValid checks for an instance
	/// without creating one.
	/// </summary>
	public static FullScreenEndLevelImage Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObjectTools.InstanciateFromRessource<FullScreenEndLevelImage>(kResourcePath);
				_instance.name = "FullScreenEndLevelImageSingleton";
			}
			return _instance;
		}
	}
	
	public static bool IsValid()
	{
		return _instance != null;
	}
	
	private void Init(string title, string content, string urlLabel, string url)
	{
		_contentLabel.text = content;		
		_titleLabel.text = title;
		// An empty title or content hides its label instead of leaving a blank area.
		_contentLabel.gameObject.SetActive(!string.IsNullOrEmpty(_contentLabel.text));
		_titleLabel.gameObject.SetActive(!string.IsNullOrEmpty(_titleLabel.text));
				
		_urlLabel.text = "Click to learn more";
		// The link button is shown only when a url is given, and its label text is fixed here.
		_urlButton.gameObject.SetActive(!string.IsNullOrEmpty(url));
		_urlButton._webPage = url;
	}

	public static void ShowScreen(string title, string content, string urlLabel, string url)
	{
		// Init runs before Open, so the window opens with the new text already set.
		Instance.Init(title, content, urlLabel, url);
		Instance.Open();
	}
	
	private void Dispose()
	{
		Close();
	}	
	
	/// <summary>
	/// Delegate declaration. It will trigger the function assigned to this delegate with the result Yes or no the user click on
	/// </summary>
	public delegate void FullScreenEndLevelImageClickDelegate(bool isYes);
}
