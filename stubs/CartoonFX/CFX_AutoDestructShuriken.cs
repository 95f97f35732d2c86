// Stand-in for the Cartoon FX particle helper that removes a finished effect: a plain component.
public class CFX_AutoDestructShuriken : UnityEngine.MonoBehaviour { }
