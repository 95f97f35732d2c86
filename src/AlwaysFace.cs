/*
 * Turns the object toward Target. Start snaps it to face Target at once. FixedUpdate then eases it
 * toward Target on each physics step, unless JustOnStart is set or Target is null.
 */
using UnityEngine;

public class AlwaysFace : MonoBehaviour
{
    public GameObject Target;

    public float Speed;

    public bool JustOnStart;

    private void Start()
    {
        var targetRotation = Quaternion.LookRotation(Target.transform.position - transform.position);
        gameObject.transform.rotation = targetRotation;
    }

    private void FixedUpdate()
    {
        if (!JustOnStart && Target != null)
        {
            var targetRotation = Quaternion.LookRotation(Target.transform.position - transform.position);
            // Speed times the step time is the blend fraction, not a rate. With Speed 5 and a 0.02
            // step, each step closes a tenth of the remaining angle.
            gameObject.transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, targetRotation, Speed * Time.deltaTime);
        }
    }
}
