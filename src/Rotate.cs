/*
 * Spins the object on each physics step and can show, then remove, a child object on a timer.
 * Positive speedOnly values apply a relative Rotate each step. Otherwise the Euler angles built up
 * from speed, speedX and speedZ are set as the world or local rotation, depending on IsLocal.
 * AddSpawnChild hides the given object and restarts the timer. The object becomes active after one
 * second and is destroyed after six.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public bool IsLocal;

    public GameObject SpawnChild;

    public float speed;

    public float speedX;

    public float speedZ;

    public float speedOnlyY;

    public float speedOnlyX;

    public float speedOnlyZ;

    float xRotataion;

    float yRotataion;

    float zRotataion;

    float timeElapsed;

    private void FixedUpdate()
    {
        timeElapsed += Time.deltaTime;

        // The angles grow by a fixed amount per step, not per second: speed 2 at 50 steps a second
        // gives 100 degrees a second. They keep growing even while the speedOnly branch is in use.
        yRotataion += speed;
        xRotataion += speedX;
        zRotataion += speedZ;

        // Only positive values select this branch; negative speedOnly values fall through to the
        // absolute rotation.
        if (speedOnlyX > 0 || speedOnlyY > 0 || speedOnlyZ > 0)
        {
            gameObject.transform.Rotate(speedOnlyX, speedOnlyY, speedOnlyZ);
        }
        else if (!IsLocal)
        {
            var newr = Quaternion.Euler(xRotataion, yRotataion, zRotataion);
            gameObject.transform.rotation = newr;
        }
        else
        {
            gameObject.transform.localRotation = Quaternion.Euler(xRotataion, yRotataion, zRotataion);
        }

        if (SpawnChild != null && timeElapsed > 1)
        {
            SpawnChild.SetActive(true);

            // After Destroy, Unity's null comparison makes SpawnChild equal null, so this block
            // stops running until AddSpawnChild supplies a new object.
            if (timeElapsed > 6)
            {
                Destroy(SpawnChild);
            }
        }
    }

    public void AddSpawnChild(GameObject spawnChild)
    {
        timeElapsed = 0;
        SpawnChild = spawnChild;
        SpawnChild.SetActive(false);
    }
}
