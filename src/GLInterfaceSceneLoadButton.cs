using UnityEngine;

// Adjust SceneLoadButton to draw _badges_
// on menus if progress is locked for a
// particular level
public class GLInterfaceSceneLoadButton : InterfaceSceneLoadButton
{

    public Element2D badgeElement;

    // these are embedded
    public Texture2D lockBadge;
    public Texture2D checkBadge;

	public override void DoGUI()
	{
		base.DoGUI();

		// Object references need to be set
		if (badgeElement == null) return;

        Texture2D badge = null;
        switch (GameSettings.GetLevelStatus(sceneDetail.scene))
        {
            case LevelStatus.locked: badge = lockBadge; break;
            case LevelStatus.finished: badge = checkBadge; break;
        }

        if (badge != null)
        {
            GUI.DrawTexture(badgeElement.rect, badge);
        }
	
    }
    
    public override void DoUpdate()
    {
        // Make it non-clickable when locked
        Enabled = !(GameSettings.GetLevelStatus(sceneDetail.scene) == LevelStatus.locked);
        
		base.DoUpdate();

    }

}
