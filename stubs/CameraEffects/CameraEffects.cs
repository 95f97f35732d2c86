// Stand-in for the SineWave (underwater wobble) and ASCII (retro look) camera image effects: plain components.
public class SineWave : UnityEngine.MonoBehaviour { }

public class ASCII : UnityEngine.MonoBehaviour { }
