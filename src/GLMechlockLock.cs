using UnityEngine;
using System.Collections;

// Manage the Mechlock lock GUI
public class GLMechlockLock : InterfaceElement
{
    public MechlockLock lockObject;

    // The lock has two graphical
    // elements, so here's the other
    public Element2D number;

    protected float alpha = 0;
    protected Color guiColor;

    public float fadeTransitionTime = 0.2f;

    public override bool SelfRendering
    {
        // get all mouse input
        get { return true; }
    }

    public override void Start()
    {
        base.Start();

        // It should be hidden at first
        SetAlpha(0);

    }

    // Make it appear after a delay
    public void Show(float delay)
    {
        StartCoroutine(TransitionToAlpha(1, delay));
    }

    // Make it disappear after a delay
    public void Hide(float delay)
    {
        StartCoroutine(TransitionToAlpha(0, delay));
    }

    IEnumerator TransitionToAlpha(float a, float delay)
    {
        yield return new WaitForSeconds(delay);

        float sa = alpha;

        Timer t = new Timer(fadeTransitionTime);
        while (t)
        {
            SetAlpha(Mathf.Lerp(sa, a, 1 - Mathf.Cos(t.progress * Mathf.PI * 0.5f)));
            yield return null;
        }

        SetAlpha(a);
    }


    void SetAlpha(float a)
    {
        alpha = a;
        guiColor = new Color(1, 1, 1, alpha);
    }

    public override void DoGUI()
    {
        // Draw the Mechlock, with the right visibility
        GUI.color = guiColor;
        Master2D.Image(element.identifier);
        Master2D.Image(number.identifier);
        GUI.color = Color.white;
    }

    public override void DoUpdate()
    {
        // Set it's texture
        if (lockObject.unlocked)
        {
            element.content.image = lockObject.unlockedMaterial.mainTexture;
        }
        else if (lockObject.deadlocked)
        {
            element.content.image = lockObject.deadlockedMaterial.mainTexture;
        }
        else
        {
            element.content.image = lockObject.lockedMaterial.mainTexture;
        }
    }


}
