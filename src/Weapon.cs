/*
 * Controls a thrown blade in a 2D Unity game, with tweens from DOTween. SetupWeapon tints the
 * trail, the blade material and the particles with one color. Shot turns on physics and the trail
 * and marks the blade active. OnTriggerEnter2D then acts on the layer of whatever it touches: it
 * sticks to a circle, falls away from a weapon or stone, or collects a coin, and reports each
 * event to the shared GameController.
 */
using UnityEngine;
using DG.Tweening;

public class Weapon : MonoBehaviour
{
    GameController gc;

    [SerializeField] Rigidbody2D rb;
    [HideInInspector] public Transform tr;
    [SerializeField] TrailRenderer trail;
    [SerializeField] ParticleSystem parts;

    SpriteRenderer sr;

    /// <summary>
    /// True only between Shot and the first circle or weapon hit, so later contacts with those
    /// layers are ignored.
    /// </summary>
    bool active;
    bool parented;

    /// <summary>
    /// The x part is nudged on each deflection and never reset, so repeated deflections add up
    /// sideways drift.
    /// </summary>
    private Vector3 pushDownVector = new Vector3(0, -0.01f, 0);
    private Vector3 rotVector = new Vector3(0, 0, 1480);

    /// <summary>
    /// The sprite renderer is cached in Awake, which runs before Start, where the other references
    /// are set.
    /// </summary>
    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

	void Start ()
    {
        gc = GameController.instance;
       
        tr = transform;
	}
	
    public void SetupWeapon(Color color)
    {
        // Colors
        trail.startColor = color;
        // The trail's end has the same color with alpha 0, so the trail fades out along its
        // length.
        trail.endColor = new Color(color.r, color.g, color.b, 0);

        sr.material.SetColor("_BladeColor", color);

        // Particles
        var colorOverLifetime = parts.colorOverLifetime;
        colorOverLifetime.enabled = true;

        Gradient grad = new Gradient();
        // Both color keys are the same, so only the alpha changes, from 1 at birth to 0 at death.
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(color, 0.0f), new GradientColorKey(color, 1.0f) },
             new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) }
        );
        colorOverLifetime.color = grad;
    }

    // Called on Shot.
    public void Shot()
    {
        active = true;

        rb.simulated = true;
        trail.gameObject.SetActive(true);
    }

    void FlashColor(float t)
    {
        sr.material.SetFloat("_Flash", 1);
        // Sets the flash to full at once, then tweens it to 0 over t seconds.
        sr.material.DOFloat(0, "_Flash", t);
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        int otherLayer = other.gameObject.layer;

        if (otherLayer == 8 && active) // Circle
        {
            // Parenting to the circle makes the blade move with it.
            tr.parent = other.transform;
            parented = true;

            gc.WeaponOnCircle();

            trail.gameObject.SetActive(false);
            parts.gameObject.SetActive(true);

            active = false;

            FlashColor(0.2f);
        }
        else if (otherLayer == 9 && active) // Weapon
        {
            active = false;
            rb.simulated = false;

            // Pushes x away from the other object: for a nudge of 0.008, times 1000 in the move
            // below gives 8 units sideways, plus 10 units down from the -0.01 y.
            if (other.transform.position.x > tr.position.x)
            {
                pushDownVector.x -= UnityEngine.Random.Range(0.005f, 0.01f);
            }
            else
            {
                pushDownVector.x += UnityEngine.Random.Range(0.005f, 0.01f);
            }
            trail.gameObject.SetActive(false);

            parts.gameObject.SetActive(true);

            gc.WeaponOnWeapon();
            tr.DOMove(tr.position + pushDownVector * 1000, 4.0f).SetEase(Ease.OutSine);
            tr.DORotate(rotVector, 4.0f, RotateMode.WorldAxisAdd).SetEase(Ease.OutSine);

            FlashColor(0.5f);
        }
        else if (otherLayer == 11) // Stone
        {
            // This branch does not check active, so a blade already stuck to a circle is also
            // knocked off; it is unparented below.
            active = false;
            rb.simulated = false;

            if (parented)
            {
                tr.parent = null;
            }

            if (other.transform.position.x > tr.position.x)
            {
                pushDownVector.x -= UnityEngine.Random.Range(0.005f, 0.01f);
            }
            else
            {
                pushDownVector.x += UnityEngine.Random.Range(0.005f, 0.01f);
            }
            trail.gameObject.SetActive(false);

            parts.gameObject.SetActive(true);

            gc.WeaponOnWeapon();
            tr.DOMove(tr.position + pushDownVector * 1000, 4.0f).SetEase(Ease.OutSine);
            tr.DORotate(rotVector, 4.0f, RotateMode.WorldAxisAdd).SetEase(Ease.OutSine);

            FlashColor(0.5f);
        }
        else if (otherLayer == 10) // Coin
        {
            // The coin branch also skips the active check and hides the coin so it counts only
            // once.
            gc.WeaponOnCoin();
            other.gameObject.SetActive(false);
        }
    }
}
