using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the path of a leader (a worm's head) and keeps each client (a segment) on that path at
/// its own trail distance behind the leader, turned along the path.
/// </summary>
public class FollowEnTrail : MonoBehaviour
{
    public float PointSpacing = 0.05f;

    private Transform _leader;
    // Newest point first; the first point is always the leader's current position.
    private readonly List<Vector3> _path = new List<Vector3>();
    private readonly List<Transform> _clients = new List<Transform>();
    private readonly List<float> _distances = new List<float>();

    public static FollowEnTrail Create(Transform leader)
    {
        FollowEnTrail trail = leader.gameObject.AddComponent<FollowEnTrail>();
        trail._leader = leader;
        trail._path.Add(leader.position);
        return trail;
    }

    /// <summary>
    /// A client further back than the path recorded so far extends the path to where it stands, so
    /// segments laid out behind the head keep their places until the head has moved.
    /// </summary>
    public void AddDistanceClient(Transform client, float trailDistance)
    {
        if (Vector3.Distance(client.position, _path[_path.Count - 1]) > PointSpacing)
        {
            _path.Add(client.position);
        }
        _clients.Add(client);
        _distances.Add(trailDistance);
    }

    void LateUpdate()
    {
        if (_leader == null)
        {
            return;
        }
        if (Vector3.Distance(_leader.position, _path[0]) > PointSpacing)
        {
            _path.Insert(0, _leader.position);
        }
        else
        {
            _path[0] = _leader.position;
        }

        float longest = 0f;
        for (int i = 0; i < _clients.Count; i++)
        {
            if (_clients[i] == null)
            {
                continue;
            }
            longest = Mathf.Max(longest, _distances[i]);
            Vector3 ahead;
            _clients[i].position = PointAt(_distances[i], out ahead);
            if (ahead != _clients[i].position)
            {
                _clients[i].rotation = Quaternion.LookRotation(ahead - _clients[i].position);
            }
        }

        // Points further back than the last client are no longer needed.
        float length = 0f;
        for (int i = 1; i < _path.Count; i++)
        {
            length += Vector3.Distance(_path[i - 1], _path[i]);
            if (length > longest + 1f && i + 1 < _path.Count)
            {
                _path.RemoveRange(i + 1, _path.Count - i - 1);
                break;
            }
        }
    }

    /// <summary>
    /// The point the given distance back along the path; ahead is the path point before it. Past
    /// the recorded end the path is extended straight along its last piece.
    /// </summary>
    private Vector3 PointAt(float distance, out Vector3 ahead)
    {
        for (int i = 1; i < _path.Count; i++)
        {
            float piece = Vector3.Distance(_path[i - 1], _path[i]);
            if (distance <= piece)
            {
                ahead = _path[i - 1];
                return Vector3.Lerp(_path[i - 1], _path[i], piece > 0f ? distance / piece : 0f);
            }
            distance -= piece;
        }
        Vector3 end = _path[_path.Count - 1];
        ahead = _path.Count > 1 ? _path[_path.Count - 2] : end;
        return ahead == end ? end : end + (end - ahead).normalized * distance;
    }
}
