/*
 * Shield collider that damages anything tagged Enemy with EnemyData: 10 damage to ordinary enemies
 * and 1 to mini and main bosses, with the shield object passed as the source.
 */
using UnityEngine;

public class ShieldPretection : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        ShieldDamage(other);
    }

    void ShieldDamage(Collider enemy)
    {
        if (enemy.CompareTag("Enemy"))
        {
            EnemyData enemyData = enemy.GetComponent<EnemyData>();

            if (enemyData != null)
            {
                if(enemyData.ut_typeA != SpecifiedTypeA.miniBoss && enemyData.ut_typeA != SpecifiedTypeA.mainBoss)
                {
                    enemyData.TakeDamage(this.gameObject, 10);
                }
                else
                {
                    enemyData.TakeDamage(this.gameObject, 1);
                }
            }
        }
    }
}
