using UnityEngine;
using UnityEngine.UI;

// A bar whose Value follows Value_add at lerpSpeed; child 1's Image fills by Value / MaxValue.
public class BarScript : MonoBehaviour
{
    public float MaxValue;
    public float Value;
    public float Value_add;
    public float lerpSpeed = 0.8f;

    void Update()
    {
        Value = Mathf.Lerp(Value, Value_add, lerpSpeed * Time.deltaTime);
        set_all();
    }

    public void set_all()
    {
        transform.GetChild(1).GetComponent<Image>().fillAmount = Value / MaxValue;
    }
}
