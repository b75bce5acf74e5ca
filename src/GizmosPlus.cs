/*
 * Editor gizmo helpers draw an arc in the horizontal plane, a flat outlined arrow, and a rotated
 * box, all as line segments.
 */
using UnityEngine;

public static class GizmosPlus
{
	/// <summary>
	/// Draws an arc.
	/// </summary>
	/// <param name="center">The origin of the arc</param>
	/// <param name="dir">The direction vector of the arc</param>
	/// <param name="angle">Angle of the arc (in degrees)</param>
	/// <param name="distance">Distance from origin to arc (radius)</param>
	public static void DrawArc(Vector3 center, Vector3 dir, float angle, float distance)
	{
		// Arc length sets the number of points, about one every 0.25 units. For angle 90 and
		// distance 2, the length is about 3.14, giving 12 points, 11 segments, and about 8.2
		// degrees per step. The minimum of 2 keeps angle/(eachDegreeAt-1) from dividing by zero.
		float arcLength 	= distance *2f *Mathf.PI *(angle/360f);
		int eachDegreeAt 	= Mathf.Max((int)(arcLength /0.25f), 2); // Split up the arc so it is a smooth curve
		
		// Rotation about Y only, starting at -angle/2, so the arc is centred on dir.
		Quaternion startRot = Quaternion.Euler(0f, -angle/2f, 0f);
		Quaternion endRot	= Quaternion.Euler(0f, angle/(eachDegreeAt-1), 0f);
		
		// calculate the starting point of the curve
		Vector3 start = dir *distance;
		start = startRot *start;
		for (int i=0; i<eachDegreeAt-1; i++)
		{
			// calculate the end point
			Vector3 end = endRot *start;
			
			Gizmos.DrawLine(center + start, center + end);
			
			// end becomes start (the next line)
			start = end;
		}
	}
	
	/// <summary>
	/// shaftWidth and headWidth are offsets to each side of the centre line along right, so the
	/// full widths are twice these. For length 2 and headLen 0.5, the shaft ends at 1.5 and the
	/// head lines meet at the tip, 2 along forward.
	/// </summary>
	public static void DrawArrow(Vector3 position, Vector3 forward, Vector3 right, float shaftWidth, float headWidth, float headLen, float length)
	{
		Vector3 shaftR	= shaftWidth *right;
		Vector3 headR	= headWidth  *right;
		Vector3 tailF	= (length-headLen) *forward;
		Vector3 tip		= position + length *forward;
		
		Gizmos.DrawLine(position + shaftR,	position + shaftR + tailF);
		Gizmos.DrawLine(position - shaftR,	position - shaftR + tailF);
		// Closes the tail end; the shaft stays open where it meets the head shoulders.
		Gizmos.DrawLine(position - shaftR,	position + shaftR);
		Gizmos.DrawLine(position + shaftR + tailF,	position + headR + tailF);
		Gizmos.DrawLine(position - shaftR + tailF,	position - headR + tailF);
		Gizmos.DrawLine(position + headR + tailF,   tip);
		Gizmos.DrawLine(position - headR + tailF,   tip);
	}
	
	/// <summary>
	/// The corners are taken from the bounds' min and max in local space, rotated, then offset by
	/// position. Bounds not centred on zero therefore draw offset from position.
	/// </summary>
	public static void DrawBoundingBox(Vector3 position, Quaternion rotation, Bounds _bounds)
	{
		Vector3 topFR = (rotation *new Vector3(_bounds.min.x, _bounds.max.y, _bounds.min.z)) +position;
		Vector3	topBR = (rotation *new Vector3(_bounds.min.x, _bounds.max.y, _bounds.max.z)) +position;
		Vector3 topBL = (rotation *new Vector3(_bounds.max.x, _bounds.max.y, _bounds.max.z)) +position;
		Vector3 topFL = (rotation *new Vector3(_bounds.max.x, _bounds.max.y, _bounds.min.z)) +position;
		
		Vector3 botFR = (rotation *new Vector3(_bounds.min.x, _bounds.min.y, _bounds.min.z)) +position;
		Vector3	botBR = (rotation *new Vector3(_bounds.min.x, _bounds.min.y, _bounds.max.z)) +position;
		Vector3 botBL = (rotation *new Vector3(_bounds.max.x, _bounds.min.y, _bounds.max.z)) +position;
		Vector3 botFL = (rotation *new Vector3(_bounds.max.x, _bounds.min.y, _bounds.min.z)) +position;
		
		// Four top edges, four bottom edges and four vertical edges, twelve lines in all.
		Gizmos.DrawLine(topFR, topBR);
		Gizmos.DrawLine(topBR, topBL);
		Gizmos.DrawLine(topBL, topFL);
		Gizmos.DrawLine(topFL, topFR);

		Gizmos.DrawLine(botFR, botBR);
		Gizmos.DrawLine(botBR, botBL);
		Gizmos.DrawLine(botBL, botFL);
		Gizmos.DrawLine(botFL, botFR);
		
		Gizmos.DrawLine(topFR, botFR);
		Gizmos.DrawLine(topBR, botBR);
		Gizmos.DrawLine(topBL, botBL);
		Gizmos.DrawLine(topFL, botFL);
	}
}
