/*
 * Counts frames and writes an estimated FPS to this object's GUIText about twice a second; outside
 * debug mode it switches itself off.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    float _updatePeriod = 0.5f;
 
    float _nextUpdate   = 0f;
    float _frames       = 0f;
    float _fps          = 0f;
    
    void Awake()
    {
        if(!Constants.DEBUG)
        {
            // An inactive object gets no Update calls, so nothing is displayed.
            gameObject.SetActiveRecursively(false);
        }
        
        transform.position = new Vector3(0, 1, 0);
        
        gameObject.guiText.pixelOffset = new Vector2(50, -50);
    }
    
    // Update is called once per frame
    void Update()
    {
        _frames++;
        
        if(Time.time > _nextUpdate)
        {
            // Assumes exactly half a second passed: for example, 30 frames gives 30 / 0.5 = 60.
            _fps = Mathf.Round(_frames / _updatePeriod);
            
            guiText.text = "FPS: "  + _fps.ToString() + "\n" +
                           "GNOP GNOP BETA";
            
            _nextUpdate = Time.time + _updatePeriod;
            _frames = 0f;
        }
    }
}
