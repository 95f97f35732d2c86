/*
 * Spawns pickups where something was destroyed, parenting every clone under GalaxySpawner.Instance
 * and snapping the position onto the play plane: x becomes 0 in side-scroller mode, otherwise y
 * becomes -1. One overload simply places a given prefab. The other works only from level index 1
 * upward. There, Arcade mode always gets the endurance item. Other modes drop the secret and
 * special keys tied to the enemy's bornIndex, and roll the DropItems table, scaled by the current
 * planet's loot factor, only when no key fell. Exceptions are logged rather than rethrown, so a
 * failed drop does not propagate to the caller.
 */
using UnityEngine;

public class ItemDropManager : MonoBehaviour
{
    [System.Serializable]
    public class DropItem
    {
        public GameObject ItemPrefab;
        /// <summary>
        /// Chance out of 100 before scaling; 20 with a LootFactor of 1.5 gives 30, so
        /// Random.Range(0, 100) results 0 to 29 pass, a 30% drop.
        /// </summary>
        public int DropInPercent;
        /// <summary>
        /// Copies placed at the same spot when this entry wins; 0 places none yet still ends the
        /// roll.
        /// </summary>
        public int MaxCount = 1;
    }

    /// <summary>
    /// Rolled first to last and the first success stops the roll, so earlier entries take
    /// precedence; entry 0 is also the forced drop for typeIndex 100.
    /// </summary>
    public DropItem[] DropItems;

    public void DoDropItem(Vector3 position, GameObject itemManagerItem)
    {
        try
        {
            // Side-scroller drops keep y and z and zero x; top-down drops keep x and z at height
            // -1.
            if (Globals.IsSideScroller)
            {
                position = (new Vector3(0, position.y, position.z));
            }
            else
            {
                position = (new Vector3(position.x, -1, position.z));
            }
            // Rotation (270, 0, 90) is the same for every drop in this class.
            GameObject go = Instantiate(itemManagerItem, position, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error in DoDropItem: " + e.ToString());
        }
    }

    /// <summary>
    /// bornIndex defaults to -1, which matches a key list entry only if that list contains -1.
    /// </summary>
    public void DoDropItem(Vector3 position, int typeIndex = 0, int bornIndex = -1)
    {
        try
        {
            // Level index 0 drops nothing at all.
            if (Globals.LevelIndex > 0)
            {
                if (Globals.IsSideScroller)
                {
                    position = new Vector3(0, position.y, position.z);
                }
                else
                {
                    position = new Vector3(position.x, -1, position.z);
                }
                // Keys sit at height -2 in top-down mode, below the -1 used for position; in
                // side-scroller mode keyPosition equals position.
                Vector3 keyPosition = new Vector3(position.x, -2, position.z);
                if (Globals.IsSideScroller)
                {
                    keyPosition = new Vector3(0, position.y, position.z);
                }
                // Arcade mode always drops the endurance item and skips keys and loot.
                if (Globals.GameMode == GameManager.GameModes.Arcade)
                {
                    GameObject go = Instantiate(ItemManager.Instance.ItemEnduranceUp, keyPosition, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                }
                else
                {
                    bool isDropped = false;
                    // The list position i, not the stored value, picks the prefab: 0 gives key 1,
                    // 1 key 2, 2 key 3, any later position key 4. Each matching entry spawns one,
                    // and none spawn once player 0 holds 4 temporary keys.
                    for (int i = 0; i < GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].SecretKeyEnemyIndex.Count; i++)
                    {
                        if (bornIndex == GalaxySpawner.Instance.LevelDatas[Globals.LevelIndex].SecretKeyEnemyIndex[i] && Globals.Players != null && Globals.Players[0] != null && Globals.Players[0].TemporaryKeys < 4)
                        {
                            if (i == 0)
                            {
                                GameObject go = Instantiate(ItemManager.Instance.ItemSecretKey1, keyPosition, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                            }
                            else if (i == 1)
                            {
                                GameObject go = Instantiate(ItemManager.Instance.ItemSecretKey2, keyPosition, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                            }
                            else if (i == 2)
                            {
                                GameObject go = Instantiate(ItemManager.Instance.ItemSecretKey3, keyPosition, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                            }
                            else
                            {
                                GameObject go = Instantiate(ItemManager.Instance.ItemSecretKey4, keyPosition, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                            }
                            isDropped = true;
                        }
                    }
                    // Drops only while IsProtoSpawned is false and then sets it, so another
                    // matching kill drops nothing while it stays set; the prefab comes from the
                    // PlanetInfo on the overview map child at LevelIndex, and typeIndex 65 never
                    // triggers it.
                    if (bornIndex == Globals.SpecialKeyEnemyBornIndex && !GalaxySpawner.Instance.IsProtoSpawned && typeIndex != 65)
                    {
                        GalaxySpawner.Instance.IsProtoSpawned = true;
                        GameObject go = Instantiate(GameManager.Instance.OverviewMapGO.transform.GetChild(Globals.LevelIndex).GetComponent<PlanetInfo>().SpecialKey, keyPosition, Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                        isDropped = true;
                    }

                    if (!isDropped)
                    {
                        foreach (DropItem dropItem in DropItems)
                        {
                            // Planets is indexed by LevelIndex - 1, so level 1 reads planet 0's
                            // LootFactor.
                            float dropFactor = dropItem.DropInPercent * Globals.Players[0].Planets[Globals.LevelIndex - 1].LootFactor;

                            // typeIndex 100 spawns DropItems[0] on the first pass without a roll;
                            // later entries still roll, so one more item can follow.
                            if (typeIndex == 100 && !isDropped)
                            {
                                isDropped = true;
                                if (Globals.IsSideScroller)
                                {
                                    GameObject go = Instantiate(DropItems[0].ItemPrefab, new Vector3(0, position.y, position.z), Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                                }
                                else
                                {
                                    // Loot rests at height -0.75 in top-down mode, above the -1 of
                                    // the snapped position.
                                    GameObject go = Instantiate(DropItems[0].ItemPrefab, new Vector3(position.x, -0.75f, position.z), Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                                }
                            }
                            else if (Random.Range(0, 100) < dropFactor)
                            {
                                for (int j = 0; j < dropItem.MaxCount; j++)
                                {
                                    if (Globals.IsSideScroller)
                                    {
                                        GameObject go = Instantiate(dropItem.ItemPrefab, new Vector3(0, position.y, position.z), Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                                    }
                                    else
                                    {
                                        GameObject go = Instantiate(dropItem.ItemPrefab, new Vector3(position.x, -0.75f, position.z), Quaternion.Euler(270, 0, 90), GalaxySpawner.Instance.transform) as GameObject;
                                    }
                                }
                                // Stop after the first winning entry.
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // The object's name is included to tell which spawner failed.
            Debug.LogError("Error in DoDropItem " + gameObject.name + ": " + e.ToString());
        }
    }

}
