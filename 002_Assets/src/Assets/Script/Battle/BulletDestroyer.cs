/*
 * Destroys its bullet on any non-trigger 2D collision; Init must run before the first collision.
 */
using UnityEngine;

public class BulletDestroyer : MonoBehaviour
{
    private BattleBullet _bullet;

    public void Init(BattleBullet bullet)
    {
        _bullet = bullet;
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        _bullet.Destroy();
    }
}
