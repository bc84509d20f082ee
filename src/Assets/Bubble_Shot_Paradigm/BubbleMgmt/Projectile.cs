/*
 * Moves a projectile along Direction at 5 units per second in its own rotated space, halting while
 * paused or with zero direction, and destroys it on touching any trigger.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public Vector2 Direction;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }
        if (Direction == Vector2.zero)
        {
            return;
        }
        transform.Translate(Direction.x * Time.deltaTime * 5, Direction.y * Time.deltaTime * 5, 0);

    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        Destroy(gameObject);
    }
}
