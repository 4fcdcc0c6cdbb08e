/*
 * Spawns a child "car" object under this pawn and fills it asynchronously. Setup looks up car data
 * by ID, requests its bundle and starts LoadDataRoutine, which instantiates the prefab. Position
 * calls act on the pawn's own transform, while yaw acts on the model's first child.
 */
using System.Collections;
using UnityEngine;
using Machikoro;

public class TownCarPawn : EngineBehaviour
{
	GameObject carObject;

    Transform subTransform;
    float rotationDegY;

	public void Setup(int carID)
	{
		string carName = "car";
		carObject = new GameObject(carName);
		carObject.transform.parent = transform ;

		CarData carData = ResourceManager.CarDatabase.GetCarData(carID);
		ResourceManager.PreLoadBundleWithAsset(carData.FileName, false, true);
		StartCoroutine("LoadDataRoutine", carData);
	}

	public bool IsVisible()
	{
		if (carObject == null)
		{
			return false;
		}
		return carObject.activeSelf;
	}

	public void SetVisible(bool visible)
	{
		if (carObject == null)
		{
			return;
		}
		carObject.SetActive(visible);
	}

	public UnityEngine.Vector3 GetPosition()
	{
		if (carObject == null)
		{
			return new UnityEngine.Vector3();
		}
		// The carObject null check only gates the call; the position read is the pawn's transform,
		// which carObject follows as its child.
		return transform.position;
	}

	public void SetPosition(UnityEngine.Vector3 pos)
	{
		if (carObject == null)
		{
			return;
		}
		transform.position = pos;
	}

	public float GetRotationY()
	{
		return rotationDegY;
	}

	public void SetRotationY(float degY)
	{
		// Until LoadDataRoutine has set subTransform, the call is dropped entirely and
		// rotationDegY keeps its old value.
		if (subTransform == null)
		{
			return;
		}

		rotationDegY = degY;
		subTransform.rotation = UnityEngine.Quaternion.Euler(0, rotationDegY, 0);
	}


	void Awake()
    {
    }

    IEnumerator LoadDataRoutine(CarData carData)
    {
        // Yields one frame at a time while any bundle, not only this car's, is still loading.
        while(ResourceManager.GetBundleLoadingCount() > 0)
        {
            yield return null;
        }

        string modelName = carData.FileName;
		UnityEngine.GameObject prefab = ResourceManager.GetCarPrefab(modelName);
		if (prefab != null)
		{
			InstantiatePrefab(prefab, carObject, true);
		}
	
		carObject.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
		
		// The model's first child becomes the node that SetRotationY rotates.
		subTransform = carObject.transform.GetChild(0);
	}

}
