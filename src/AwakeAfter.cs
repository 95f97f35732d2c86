/*
 * Hides the listed objects at start, then activates each once the time since start exceeds its
 * delay. Player-2 entries stay hidden unless at least two players exist.
 */
using UnityEngine;

public class AwakeAfter : MonoBehaviour
{
    private float _timeElapsed;

    public AwakeGameObject[] AwakeGameObjects;

    // Start is called before the first frame update
    void Start()
    {
        foreach(var g in AwakeGameObjects)
        {
            g.GameObjectToAwake.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        this._timeElapsed += Time.deltaTime;

        foreach (var g in AwakeGameObjects)
        {
            if (g.GameObjectToAwake != null && this._timeElapsed > g.SecondsUntilAwake)
            {
                if (!(g.IsPlayer2 && Globals.Players.Count < 2))
                {
                    g.GameObjectToAwake.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// One delayed activation; SecondsUntilAwake counts from this component's first Update.
    /// </summary>
    [System.Serializable]
    public struct AwakeGameObject
    {
        public GameObject GameObjectToAwake;
        public bool IsPlayer2;
        public float SecondsUntilAwake;
    }
}
