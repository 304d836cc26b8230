/*
 * Handles trigger contacts for the knight on the same object. A "Spear" contact kills the knight,
 * breaks it into pieces and gives the spear's knight points. A "BoostPiece" contact raises the
 * knight's boost point, capped at 10, and returns the piece to the pool. It then spawns a
 * replacement at a random spot inside the map bounds, so the count of boost pieces stays the same.
 */
using UnityEngine;

public class CollisionManager : MonoBehaviour {

    private BoxCollider2D thisCollider;
    private Knight ownerKnight;
    private Vector3 spawnPosition;

    // Use this for initialization
    void Start () {
        thisCollider = GetComponent<BoxCollider2D>();
        ownerKnight = transform.GetComponent<Knight>();
    }

    /// <summary>
    /// Pooled knights are re-enabled after a spear hit switched this collider off. On the very
    /// first enable, Start has not run yet, so the field is still null and is skipped.
    /// </summary>
    private void OnEnable() {
        if(thisCollider != null)
            thisCollider.enabled = true;
    }

    public void OnTriggerEnter2D(Collider2D other) {
        if(ownerKnight != null) {
            if(ownerKnight.isDead == false) {
                if(other.CompareTag("Spear")) {
                    // Switched off first so that overlapping or repeated spear contacts cannot
                    // kill the same knight twice before isDead is set.
                    thisCollider.enabled = false;
                    // The spear's grandparent transform is taken as the attacking knight, so the
                    // tagged spear collider must sit two levels below that knight's root.
                    ownerKnight.divideIntoPieces(other.transform.parent.parent.position);
                    ownerKnight.die(other.transform.parent.parent.GetComponent<Knight>().name);
                    other.transform.parent.parent.GetComponent<Knight>().gainScore(ownerKnight.spearSize, false);
                }
                else if(other.CompareTag("BoostPiece")) {
                    ownerKnight.boostPoint++;
                    ownerKnight.gainBoostScore();
                    // The clamp runs after gainBoostScore, so that call can still see a value of
                    // 11.
                    if(ownerKnight.boostPoint > 10) {
                        ownerKnight.boostPoint = 10;
                    }
                    if(ownerKnight.pController != null) {
                        StartCoroutine(ownerKnight.pController.glowEffect());
                    }

                    PoolManager.Instance.Despawn(other.gameObject);

                    // Each axis is kept 15 units inside the map bounds, and z is fixed at 1.
                    spawnPosition = new Vector3(Random.Range(GameManager.Instance.min_x_position + 15, GameManager.Instance.max_x_position - 15), Random.Range(GameManager.Instance.min_y_position + 15, GameManager.Instance.max_y_position - 15), 1);
                    PoolManager.Instance.Spawn("BoostPiece", spawnPosition, Quaternion.identity);
                }
                else if(other.CompareTag("NaturelPiece")) {
                }
            }
        }
    }
}
