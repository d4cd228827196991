/*
 * Spins the clock and spiral parts about their z axes at fixed rates each frame for playTime
 * seconds, then destroys the effect. Rates are degrees per second, so Clock02 at 1200 makes about
 * 3.3 turns per second. Center01, Wing04 and CenterShield05 are not moved.
 */
using UnityEngine;

public class DecreaseDefenceTimeEffect : MonoBehaviour
{

    public GameObject Center01;
    public GameObject Clock02;
    public GameObject Clock03;
    public GameObject Wing04;
    public GameObject CenterShield05;
    public GameObject SpiralLeft06;
    public GameObject SpiralRight06;
    public GameObject Spiral07;
    public GameObject SpiralLeft08;
    public GameObject SpiralRight08;

    public float playTime = 2.0f;

    // Use this for initialization
    void Start()
    {

    }

    void Update()
    {
        if (playTime > 0.0f)
        {
            Clock02.transform.Rotate(0.0f, 0.0f, -Time.deltaTime *1200.0f);
            Clock03.transform.Rotate(0.0f, 0.0f, -Time.deltaTime * 200.0f);

            SpiralLeft06.transform.Rotate(0.0f, 0.0f, Time.deltaTime * 100.0f );
            SpiralRight06.transform.Rotate(0.0f, 0.0f, -Time.deltaTime * 1000.0f );
            Spiral07.transform.Rotate(0.0f, 0.0f, Time.deltaTime * 1000.0f );
            SpiralLeft08.transform.Rotate(0.0f, 0.0f, -Time.deltaTime * 1000.0f );
            SpiralRight08.transform.Rotate(0.0f, 0.0f, Time.deltaTime * 2000.0f );

            playTime -= Time.deltaTime ;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
}
