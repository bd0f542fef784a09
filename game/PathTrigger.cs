/*
 * On activation, moves objectToFollowPath once along the named iTween path over the set time, with
 * the chosen easing, optionally turning it to face along the path.
 */
using UnityEngine;

public class PathTrigger : BaseTrigger
{
    //////////////////////////////////////////
    //path.
    public string pathName;
    public GameObject objectToFollowPath;
    public float time = 1.0f;
    public iTween.EaseType easeType = iTween.EaseType.linear;
    public bool orientToPath = true;


    override protected void StartActivation()//when activated
    {

        iTween.MoveTo(objectToFollowPath, iTween.Hash("path", iTweenPath.GetPath(pathName), "time", time, "orienttopath", orientToPath, "looptype", iTween.LoopType.none, "easetype", easeType));
    }
}
