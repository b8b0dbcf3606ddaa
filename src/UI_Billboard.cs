/*
 * Keeps an object facing whichever camera shows it and places it relative to its parent. The
 * avatar viewer camera is used while its on/off group is active, otherwise the avatar-create
 * camera while that window is open, otherwise the player camera.
 */
using UnityEngine;

[ManagedBehaviourManager( "WindowManager" )]
public class UI_Billboard : ManagedBehaviour
{
    public float yOffset;
    public float depthOffset;

    public override void MAwake()
    {
        base.MAwake();
        // Places the object once straight away, so it is positioned before the first update.
        MUpdate();
    }

    public override void MUpdate()
    {
        base.MUpdate();

        Camera camera = null;

        if( UI_AvatarViewer.instance != null && UI_AvatarViewer.instance.groupOnOff.activeSelf )
        {
            camera = UI_AvatarViewer.instance.camViewer;
        }
        else if( UI_Window_AvatarCreate.instance != null && UI_Window_AvatarCreate.instance.IsOpen )
        {
            camera = UI_Window_AvatarCreate.instance.cam.camera;
        }
        else
        {
            camera = PlayerCamera.instance.cachedCamera;
        }

        if( camera != null ) 
        {
            transform.LookAt( camera.transform );
            // After LookAt, forward points at the camera, so a positive depthOffset moves the
            // object toward it.
            Vector3 direction = transform.TransformDirection( Vector3.forward );

            Vector3 position = transform.parent.position;
            position.y += yOffset;
            position += direction * depthOffset;	
            transform.position = position;
        }

	
    }
}
