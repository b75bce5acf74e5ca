/*
 * Counts frames over just over one second of frame time, then prints the count and resets.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
	private int m_iNumFrames;
	private float m_fTime;
	
	void Start()
	{
		m_iNumFrames = 0;
		m_fTime = 0.0f;
	}
	
	void Update ()
	{
		m_iNumFrames++;
		m_fTime += Time.deltaTime;
		if (m_fTime > 1.0f)
		{
			print (m_iNumFrames.ToString());
			m_fTime = 0.0f;
			m_iNumFrames = 0;
		}
	}
}
