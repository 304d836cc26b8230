using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps every knight's last known position and answers the computer knights' questions: the nearest
/// other live knight, and the nearest boost piece.
/// </summary>
public class AIManager : MonoBehaviour
{
    public static AIManager Instance;

    public List<Transform> knights = new List<Transform>();
    public List<Vector3> locations = new List<Vector3>();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    public void updatePosition(Transform knight)
    {
        int index = knights.IndexOf(knight);
        if (index >= 0)
        {
            locations[index] = knight.position;
        }
    }

    /// <summary>
    /// The nearest knight other than the asker that is active and alive, by the stored positions, or
    /// null.
    /// </summary>
    public Transform requestClosestKnight(GameObject asker)
    {
        Transform closest = null;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < knights.Count; i++)
        {
            if (knights[i].gameObject == asker || !knights[i].gameObject.activeInHierarchy || knights[i].GetComponent<Knight>().isDead)
            {
                continue;
            }

            float distance = Vector2.Distance(locations[i], asker.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closest = knights[i];
            }
        }
        return closest;
    }

    /// <summary>
    /// The nearest active boost piece of PoolManager's activeList, or null.
    /// </summary>
    public Transform requestClosestBoostPiece(GameObject asker)
    {
        Transform closest = null;
        float closestDistance = float.MaxValue;
        foreach (Transform piece in PoolManager.Instance.activeList)
        {
            float distance = Vector2.Distance(piece.position, asker.transform.position);
            if (piece.gameObject.activeInHierarchy && distance < closestDistance)
            {
                closestDistance = distance;
                closest = piece;
            }
        }
        return closest;
    }
}
