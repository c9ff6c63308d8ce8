/*
 * Keeps one menu page active. Awake hides every child of _pages and shows the starting page, and
 * ChangePage closes the current page before opening the next with its content. Start plays menu
 * music and hooks log messages to the uploader. LoadScene hands a scenario XML node to a loading
 * modal.
 */
using System.Xml;
using UnityEngine;

namespace MainMenu
{
	public class MenuController : MonoBehaviour
	{
		public PageController _actualPage;
		public Transform _pages;
		public void Awake()
		{
			foreach (Transform page in this._pages)
			{
				page.gameObject.SetActive(false);
			}
			this._actualPage.gameObject.SetActive(true);
		}
		public void Start()
		{
			AudioManager.PlayTheme(AudioManager.Theme.Menu);
			// Removing before adding keeps Upload subscribed only once, even if Start runs again
			// in a later menu load.
			Application.logMessageReceived -= ErrorLogUploader.Upload;
			Application.logMessageReceived += ErrorLogUploader.Upload;
			ErrorLogUploader.UploadSavedLogs();
		}
		public void OnLevelWasLoaded()
		{
		}
		public void ChangePage(PageController page, PageContent content = null)
		{
			if (this._actualPage != null)
			{
				this._actualPage.Close();
			}
			this._actualPage = page;
			this._actualPage.Open(content);
		}
		public static void LoadScene(XmlNode node)
		{
			LoadingSceneWindow modal = LoadingSceneWindow.Create(node);
			Modals.Open(modal);
		}
	}
}
