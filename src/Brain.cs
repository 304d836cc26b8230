using UnityEngine;

/// <summary>
/// Steers a computer knight. Each frame that its knight lives, the heading comes from the state:
/// toward the nearest knight when targetting, toward the nearest piece when farming, a roaming heading
/// that changes now and then otherwise, and back toward the arena near its edge. The knight turns and
/// moves as PlayerController turns and moves the player.
/// </summary>
public class Brain : MonoBehaviour
{
    public enum AIState
    {
        Roaming,
        Targetting,
        Farming
    }

    public enum AIDifficulty
    {
        Easy,
        Normal,
        Hunter
    }

    public AIState state;
    public AIDifficulty difficulty;
    public Vector2 direction;

    private Knight knight;
    private Rigidbody2D rb2D;
    private Vector2 heading;
    private Vector3 cross;
    private float angle, roamTimer, boostTimer;

    // Farther targets are given up; near the arena's edge the knight heads back in.
    private const float chaseRange = 20f, hunterChaseRange = 30f, farmRange = 15f, edgeMargin = 5f;

    void Awake()
    {
        knight = GetComponent<Knight>();
        rb2D = GetComponent<Rigidbody2D>();
    }

    void OnEnable()
    {
        state = AIState.Roaming;
        difficulty = (AIDifficulty)Random.Range(0, 3);
        roamTimer = 0f;
        boostTimer = Random.Range(1f, 4f);
    }

    public void RunToPieces(Vector2 pieceDirection)
    {
        heading = pieceDirection;
        state = AIState.Farming;
    }

    void Update()
    {
        if (knight.isDead)
        {
            return;
        }

        chooseHeading();

        direction = Vector2.Lerp(direction, heading.normalized, Time.deltaTime * knight.rotateSpeed);
        direction.Normalize();
        if (direction == Vector2.zero)
        {
            direction = heading.normalized;
        }

        // The same angle rule as PlayerController: 0 to 360 from +x, offset by 180 as the body moves
        // along its local left.
        cross = Vector3.Cross(new Vector2(1f, 0f), direction);
        angle = Vector2.Angle(new Vector2(1f, 0f), direction);
        if (cross.z < 0)
        {
            angle = 360f - angle;
        }
        angle += 180f;

        knight.body.rotation = Quaternion.Lerp(knight.body.rotation, Quaternion.Euler(0f, 0f, angle), Time.deltaTime * knight.rotateSpeed);
        rb2D.velocity = knight.body.rotation * Vector2.left * knight.moveSpeed;
    }

    void chooseHeading()
    {
        if (state == AIState.Targetting)
        {
            Transform target = knight.nearestKnight;
            if (target == null || !target.gameObject.activeInHierarchy || target.GetComponent<Knight>().isDead ||
                Vector2.Distance(target.position, transform.position) > (difficulty == AIDifficulty.Hunter ? hunterChaseRange : chaseRange))
            {
                state = AIState.Roaming;
            }
            else
            {
                heading = target.position - transform.position;

                boostTimer -= Time.deltaTime;
                if (boostTimer <= 0f)
                {
                    knight.AiBoost(Random.Range(0.5f, 1.5f));
                    boostTimer = Random.Range(2f, 6f) / ((int)difficulty + 1);
                }
            }
        }
        else if (state == AIState.Farming)
        {
            Transform piece = knight.nearestPiece;
            if (piece == null || !piece.gameObject.activeInHierarchy || Vector2.Distance(piece.position, transform.position) > farmRange)
            {
                state = AIState.Roaming;
            }
            else
            {
                heading = piece.position - transform.position;
            }
        }

        if (state == AIState.Roaming)
        {
            roamTimer -= Time.deltaTime;
            if (roamTimer <= 0f)
            {
                float roamAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
                heading = new Vector2(Mathf.Cos(roamAngle), Mathf.Sin(roamAngle));
                roamTimer = Random.Range(1f, 4f);
            }
        }

        GameManager arena = GameManager.Instance;
        if (transform.position.x < arena.min_x_position + edgeMargin || transform.position.x > arena.max_x_position - edgeMargin ||
            transform.position.y < arena.min_y_position + edgeMargin || transform.position.y > arena.max_y_position - edgeMargin)
        {
            heading = new Vector2((arena.min_x_position + arena.max_x_position) / 2f - transform.position.x, (arena.min_y_position + arena.max_y_position) / 2f - transform.position.y);
        }
    }
}
