/*
 * Keeps one instance of the trophy screen component: Awake stores the first one in Instance and
 * destroys later copies on other objects. Refresh writes each entry of Trophies into the matching
 * TrophiesImages entry, filling the name and the localised description into its first two child
 * Text components. It also picks the enabled or disabled material from PlayerBinary.PlayerTrophy.
 */
using Assets.Scripts;
using UnityEngine;
using UnityEngine.UI;

public class AchievmentsTrophies : MonoBehaviour
{
	public static AchievmentsTrophies Instance;

	public Text WonTrophyText;
	public Image WonTrophyImage;
	
	public Image[] TrophiesImages;

	public Material TrophyEnabled;
	public Material TrophyDisabled;

	public Trophy[] Trophies;

	[System.Serializable]
	public struct Trophy
	{
		public AchievmentsTrophiesHelper.Achievments Achievment;
		public string Name;
		public string Description;
		public string SteamName;
		public Sprite Sprite;
	}

	void Awake()
    {
		if (Instance == null)
			Instance = this;
		else
		{
			if (Instance != this)
				Destroy(gameObject);
		}
	}

	/// <summary>
	/// TrophiesImages needs at least Trophies.Length entries, each with two child Texts. When
	/// PlayerTrophy is created here it has 25 slots, so it covers at most 25 trophies. Locked
	/// trophies keep their sprite and differ only by material.
	/// </summary>
	internal void Refresh()
    {
		for(int i=0; i < Trophies.Length; i++)
        {
			TrophiesImages[i].gameObject.GetComponentsInChildren<Text>()[0].text = Trophies[i].Name;
			TrophiesImages[i].gameObject.GetComponentsInChildren<Text>()[1].text = GUITranslator.Instance.GetLocalisedText(Trophies[i].Description);

			if (Globals.PlayerBinary.PlayerTrophy == null)
			{
				Globals.PlayerBinary.PlayerTrophy = new bool[25];
			}

			if (Globals.PlayerBinary.PlayerTrophy[i])
			{
				TrophiesImages[i].sprite = Trophies[i].Sprite;
				TrophiesImages[i].material = TrophyEnabled;
			}
			else
			{
				TrophiesImages[i].sprite = Trophies[i].Sprite;
				TrophiesImages[i].material = TrophyDisabled;
			}

            Debug.Log("Achievement name: " + Trophies[i].Name);
		}
    }

	// Start is called before the first frame update
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
}
