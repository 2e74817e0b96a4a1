/*
 * Tracks an iceberg's health and turns each hit into a colour flash, a short invulnerable window
 * and staged breakup. TakeDamage is the entry point: while not protected it subtracts damage,
 * starts the flash, then checks breakup. With isFallingPieces, the first phase children drop one
 * at a time as health crosses precomputed thresholds, and each drop sinks the whole berg slightly.
 * Once the pieces are gone, a hit that takes health to zero or below scatters the remaining rocks
 * onto the water, where they bob until removed. Timed steps run through InvokeRepeating and cancel
 * themselves by counting ticks.
 */
using UnityEngine;

public class IceBerg : FunctionList
{
    public int health;

    Transform spawnHolder;

    [Header("Falling Pieces")]
    public bool isFallingPieces;
    [Range(1, 3)]
    public int phase;

    Transform[] smallIceBergs;
    int[] smallIceBergHealth;
    int currentPiece;
    int DecreasingHeight_frame;
    int floating_frame;
    float floating_height;
    GameObject rockHolder;

    [Header ("Flashing Section")]
    public Color flashColor;
    Color defaulColor;
    bool isProtected;
    bool isFlashing;
    int flashingFrame;
    Material[] myMaterials = new Material[20];
    int smallPieceAmount;

    void Start()
    {
        spawnHolder = GameObject.Find("Spawned Objects").transform;
        SmallIceBergSetup();
    }

    void SmallIceBergSetup()
    {
        if (isFallingPieces)
        {
            smallIceBergs = new Transform[phase];
            for (int i = 0; i < phase; i++)
            {
                // Children 0..phase-1 are taken as the detachable pieces, so the berg needs at
                // least phase children.
                smallIceBergs[i] = transform.GetChild(i);
            }

            smallIceBergHealth = new int[phase];
            // Thresholds split health into phase+1 equal integer parts: health 100 and phase 3
            // give a step of 25 and thresholds 75, 50, 25.
            int diforrent = health / (phase + 1);
            for (int i = 0; i < phase; i++)
            {
                smallIceBergHealth[i] = health - (diforrent * (i + 1));
            }
            
            currentPiece = 0;
        }
    }

    public void TakeDamage(int damage)
    {
        if (!isProtected)
        {
            health -= damage;
            FlashColor();
            FallhingPieces();
        }
    }

    void FlashColor()
    {
        // A killing hit skips the flash, so the final blow never sets protection.
        if (health > 0)
        {
            int count = 0;

            int pieceAmount = transform.childCount;
            smallPieceAmount = 0;

            // Every grandchild's material is gathered; defaulColor ends as the colour of the last
            // one read, and that single colour is what the timer restores to all of them.
            for (int i = 0; i < pieceAmount; i++)
            {
                Transform temp = transform.GetChild(i); 
                count = temp.transform.childCount;
                for (int j = 0; j < count; j++)
                {
                    myMaterials[smallPieceAmount] = temp.transform.GetChild(j).GetComponent<Renderer>().material;

                    defaulColor = myMaterials[smallPieceAmount].color;
                    smallPieceAmount++;
                }
            }

            for (int i = 0; i < smallPieceAmount; i++)
            {
                myMaterials[i].color = flashColor;
            }
            isFlashing = false;
            isProtected = true;
            flashingFrame = 0;

            // Ticks at 0, 0.05, 0.1 and 0.15 s set flash, default, flash, default, so the fourth
            // tick leaves the default colour showing and lifts protection.
            InvokeRepeating("FlashColor_Timer", 0f, 0.05f);

        }
    }

    void FlashColor_Timer()
    {
        Color temp = new Color();

        flashingFrame++;
        if (isFlashing)
        {
            temp = defaulColor;
        }
        else if (!isFlashing)
        {
            temp = flashColor;
        }

        for (int i = 0; i < smallPieceAmount; i++)
        {
            myMaterials[i].color = temp;
        }

        isFlashing = !isFlashing;

        if (flashingFrame == 4)
        {
            isProtected = false;
            CancelInvoke("FlashColor_Timer");
        }
    }

    void FallhingPieces()
    {
        
        if (isFallingPieces)
        {
            // Damage that skips past a threshold still drops that piece.
            if (health <= smallIceBergHealth[currentPiece])
            {
                // Reparenting to the spawn holder detaches the piece, so the later sinking of this
                // berg does not carry it along; the piece and its rocks are destroyed after 2 s.
                smallIceBergs[currentPiece].parent = spawnHolder;
                int amount = smallIceBergs[currentPiece].childCount;
                Transform[] rocks = new Transform[amount];
                for (int i = 0; i < amount; i++)
                {
                    rocks[i] = smallIceBergs[currentPiece].GetChild(i);
                    // Each collider is disabled and a Rigidbody is added, so every rock falls
                    // freely with a random downward, slightly backward velocity and a small spin.
                    rocks[i].GetComponent<MeshCollider>().enabled = false;
                    Rigidbody myrigidbody = rocks[i].gameObject.AddComponent<Rigidbody>();
                    myrigidbody.velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-5, -4), -1);
                    myrigidbody.angularVelocity = new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180)) * 0.01f;
                }
                Destroy(smallIceBergs[currentPiece].gameObject, 2f);
                DecreasingHeight_frame = 0;

                PlayAudio("iceberg" + Random.Range(0,2), 1f, 1f);
                // DecreasingHeight runs 25 ticks of 0.02 units, lowering the berg by 0.5 units
                // over about half a second.
                InvokeRepeating("DecreasingHeight", 0, .02f);

                currentPiece++;
                // Once the last piece drops, later hits go to the health <= 0 branch instead; the
                // hit that drops the last piece does not also scatter the rocks.
                if(currentPiece == phase)
                {
                    isFallingPieces = false;
                }
            }
        }    
        else if (health <= 0)
        {
            // Every grandchild rock is moved into one new holder, snapped to height 22.5 with a
            // random tilt, and given a splash and two sounds before the holder starts bobbing.
            int amount = 0;
            Transform[] rocks = new Transform[20];

            rockHolder = new GameObject();
            rockHolder.transform.parent = spawnHolder.transform;

            for (int i = 0; i < transform.childCount; i++)
            {
                for (int j = 0; j < transform.GetChild(i).childCount; j++)
                {
                    rocks[amount] = transform.GetChild(i).GetChild(j);
                    amount++;
                }
            }

            for (int i = 0; i < amount; i++)
            {
                rocks[i].parent = rockHolder.transform;
                rocks[i].rotation = Quaternion.Euler(Random.Range(0, 90), Random.Range(0, 90), Random.Range(0, 90));
                rocks[i].GetComponent<MeshCollider>().enabled = false;
                Vector3 temp = new Vector3(rocks[i].transform.position.x, 22.5f, rocks[i].transform.position.z);
                rocks[i].transform.position = temp;
                NewParticleSystem("water splash01", temp + new Vector3(Random.Range(-3, 3), 0, Random.Range(-3, 3)), new Vector3 (2, 2, 2), .25f);

                PlayAudio("water" + Random.Range(0, 2), .5f, 1f);
                PlayAudio("iceberg" + Random.Range(0, 2), .5f, 1f);
            }
            InvokeRepeating("Floating", 0, .02f);
        }
    }

    void DecreasingHeight()
    {
        DecreasingHeight_frame++;
        transform.position -= new Vector3(0, 0.02f, 0);
        if(DecreasingHeight_frame == 25)
        {
            CancelInvoke("DecreasingHeight");
        }
    }

    void Floating()
    {
        floating_frame++;
        // The holder's y is 0.25·sin of a phase that grows 0.06 per tick, so it swings between
        // -0.25 and 0.25; 250 ticks of 0.02 s last five seconds, about 2.4 cycles, before the
        // holder is destroyed.
        floating_height += 0.06f;
        Vector3 temp = new Vector3(rockHolder.transform.position.x,
            Mathf.Sin(floating_height) * 0.25f, rockHolder.transform.position.z);
        rockHolder.transform.position = temp;
        if (floating_frame == 250)
        {
            CancelInvoke("Floating");
            Destroy(rockHolder.gameObject);
        }
    }
}
