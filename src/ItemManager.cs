/*
 * Holds the item prefabs as a scene-wide singleton and spawns one pickup of a requested ItemTypes
 * value under GalaxySpawner.Instance. SpawnItem first settles the spawn point, optionally jitters
 * it, then walks an ordered chain of type checks. In that chain several metals are capped by
 * player 0's temporary counters, and key requests turn into energy pickups once four keys are
 * held. Any request that matches no branch, whether capped or never handled, spawns nothing and
 * logs an error.
 */
using UnityEngine;

public class ItemManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first ItemManager to wake; any later copy destroys its own GameObject.
    /// </summary>
    public static ItemManager Instance;


    public GameObject ItemHull;

    public GameObject ItemCrapMetal;
    public GameObject ItemGoodMetal;
    public GameObject ItemGreatMetal;
    public GameObject ItemTitanium;
    public GameObject ItemIridium;
    public GameObject ItemAdmantium;
    public GameObject ItemPlasma;
    public GameObject ItemBigPlasma;
    public GameObject ItemSecretKey1;
    public GameObject ItemSecretKey2;
    public GameObject ItemSecretKey3;
    public GameObject ItemSecretKey4;
    public GameObject ItemEnergyUp;
    public GameObject ItemEnergyUpLarge;
    public GameObject ItemEnduranceUp;
    public GameObject ItemPowerUp;
    public GameObject PopupPrefab;

    public ItemTypes CurrentItem;

    /// <summary>
    /// Member order fixes each value's integer, so inserting a member shifts every later one.
    /// </summary>
    public enum ItemTypes
    {
        CrapMetal,
        GoodMetal,
        GreatMetal,
        Titanium,
        Iridium,
        Admantium,
        Plasma,
        BigPlasma,
        SecretKey1,
        SecretKey2,
        SecretKey3,
        SecretKey4,
        EnergyUp,
        EnergyUpLarge,
        EnduranceUp,
        EnduranceUpLarge,
        ShipPart,
        Score,
        SecretPrototype,
        PowerUp,

    }

    void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else if (Instance != this)
		{
			Destroy(gameObject);
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    /// <summary>
    /// Returns nothing; callers cannot tell whether a pickup appeared except through the logged
    /// error.
    /// </summary>
    internal void SpawnItem(ItemTypes itemType, Vector3 position, bool random = false)
    {
        GameObject go = null;

        Vector3 v;
        // A non-zero position is used unchanged; only exactly Vector3.zero is snapped, which gives
        // (0, 0, 0) in side-scroller mode and (0, -1, 0) otherwise.
        if (position != Vector3.zero)
        {
            v = position;
        }
        else if (Globals.IsSideScroller)
        {
            v = (new Vector3(0, position.y, position.z));
        }
        else
        {
            v = (new Vector3(position.x, -1, position.z));
        }
        if (random)
        {
            if (!Globals.IsSideScroller)
            {
                // Jitter rebuilds the point from position, so it replaces v and always snaps to
                // the plane; (3, 5, 2) top-down becomes x in [2, 4], y -1, z in [1, 3].
                v = (new Vector3(position.x + Random.Range(-1f, 1f), -1, position.z + Random.Range(-1f, 1f)));
            }
            else
            {
                v = (new Vector3(0, position.y + Random.Range(-1f, 1f), position.z + Random.Range(-1f, 1f)));
            }
        }

        if (itemType == ItemTypes.Admantium)
        {
            // Admantium alone uses rotation (180, 90, 0); every other branch uses (180, 0, 90).
            go = Instantiate(ItemAdmantium, v, Quaternion.Euler(180, 90, 0), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.BigPlasma)
        {
            go = Instantiate(ItemBigPlasma, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }

        else if (itemType == ItemTypes.CrapMetal && Globals.Players[0].TemporaryCrapMetal < 12)
        {
            // Only while player 0 holds fewer than 12 crap metal; at 12 no later branch matches
            // this type, so nothing spawns.
            go = Instantiate(ItemCrapMetal, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.EnergyUp || (Globals.Players[0].TemporaryKeys >= 4
            && (itemType == ItemTypes.SecretKey1 ||
                itemType == ItemTypes.SecretKey2 ||
                itemType == ItemTypes.SecretKey3 ||
                itemType == ItemTypes.SecretKey4)))

        {
            // Placed before the key branches, so with 4 or more temporary keys any key request
            // yields an energy pickup, e.g. SecretKey2 at 4 keys.
            go = Instantiate(ItemEnergyUp, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.EnergyUpLarge)
        {
            go = Instantiate(ItemEnergyUpLarge, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.GoodMetal && Globals.Players[0].TemporaryGoodMetal < 11)
        {
            // Caps follow the same pattern: good metal below 11, great metal and iridium below 3,
            // plasma below 12.
            go = Instantiate(ItemGoodMetal, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.GreatMetal && Globals.Players[0].TemporaryGreatMetal < 3)
        {
            go = Instantiate(ItemGreatMetal, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.Iridium && Globals.Players[0].TemporaryIridium < 3)
        {
            go = Instantiate(ItemIridium, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.Plasma && Globals.Players[0].TemporaryPlasma < 12)
        {
            go = Instantiate(ItemPlasma, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.SecretKey1)
        {
            // Key branches are reached only with fewer than 4 temporary keys.
            go = Instantiate(ItemSecretKey1, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.SecretKey2)
        {
            go = Instantiate(ItemSecretKey2, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.SecretKey3)
        {
            go = Instantiate(ItemSecretKey3, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.SecretKey4)
        {
            go = Instantiate(ItemSecretKey4, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.Titanium)
        {
            go = Instantiate(ItemTitanium, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        else if (itemType == ItemTypes.PowerUp)
        {
            go = Instantiate(ItemPowerUp, v, Quaternion.Euler(180, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        // go stays null for capped requests and for types without a branch, namely EnduranceUp,
        // EnduranceUpLarge, ShipPart, Score and SecretPrototype.
        if (go == null)
        {
            Debug.LogError(string.Format("Unknown item spawned: {0}", itemType));
        }
    }
}
