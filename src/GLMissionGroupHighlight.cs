using UnityEngine;

// A background is autmatically enabled when one of the 2 elements in the group is enabled
public class GLMissionGroupHighlight : InterfaceElement
{
    public GLInterfaceSceneLoadButton[] missionGroup;

    public override bool SelfRendering 
    {
        // nothing to see here
        get { return false; }
    }

    public override void DoUpdate()
    {
        bool groupEnabled = false;

        for (int i = missionGroup.Length - 1; i >= 0; i--)
        {
            groupEnabled = groupEnabled || missionGroup[i].Enabled;
        }

        Enabled = groupEnabled;
    }
}
