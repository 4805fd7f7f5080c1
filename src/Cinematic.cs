using UnityEngine;
using System.Collections;

/// <summary>
/// Класс описывает поведение плавающих в воде предметов
/// </summary>
public class Cinematic : MonoBehaviour
{
	/// <summary>
	/// Специальный эффет для взрыва на воде
	/// </summary>
	public GameObject waterExplosion;
	
	/// <summary>
	/// Находится ли объект на плаву
	/// </summary>
	public bool isFloating;
	
	/// <summary>
	/// Линия воды
	/// </summary>
	public float waterline;
	
	void Start()
	{
		useGUILayout = false;
	}

#region Throwing
	
	public virtual void Throw (Vector3 velocity)
	{
		// Any running throw or float coroutine is stopped first. Otherwise two coroutines would
		// both move the same transform.
		StopAllCoroutines();
		StartCoroutine(throwAction(velocity));
	}
	
	IEnumerator throwAction(Vector3 velocity)
	{
		Transform trans = transform;
		Vector3 rot = Random.onUnitSphere;
		
		// waiting till water
		while (trans.position.y >= 0)
		{
			velocity += Physics.gravity * Time.deltaTime;
			trans.position += velocity * Time.deltaTime;
	
			trans.RotateAround(rot, Time.deltaTime * 5);
			yield return new WaitForEndOfFrame();
		}
			
		// drowning
		Water water = (Water)FindObjectOfType(typeof(Water));
		water.Hit(this);
		
		// floating
		Float();
	}
	
#endregion
	
	public virtual void Float()
	{
		StartCoroutine(floatAction());
	}
	
	IEnumerator floatAction()
	{
		isFloating = true;
		float lifeTime = 0;
		Transform trans = transform;
		
		// This loop never ends. Only StopAllCoroutines or destroying the object stops the bobbing.
		while (true)
		{
			lifeTime += Time.deltaTime;
			
			float angle = Time.timeSinceLevelLoad + trans.position.x;
			Vector3 pos = trans.position;
			// The object bobs 0.3 above and below waterline. Adding x to the phase makes objects
			// at different x bob out of step.
			pos.y = Mathf.Sin(angle) * 0.3f + waterline;
			trans.position = pos;

			Vector3 euler = trans.eulerAngles;
			euler.z = Mathf.Cos(angle) * 20;
			// The slow yaw sweep has period 2π·20, about 126 s, with a range of ±180°.
			euler.y = Mathf.Sin(lifeTime / 20) * 180;
			trans.eulerAngles = euler;
			
			yield return new WaitForEndOfFrame();
		}
	}
}
