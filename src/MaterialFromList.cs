/*
 * Picks a material for a skinned mesh from a list using one stored number, which can also hide the
 * mesh, and saves or restores that number.
 */
using System;
using UnityEngine;

public class MaterialFromList : MonoBehaviour
{
	[SerializeField]
	private SkinnedMeshRenderer smr;

	[SerializeField]
	private bool randomlyHide;

	[SerializeField]
	private Material[] matList;

	/// <summary>
	/// -1 means no number has been chosen yet, so Start picks one, but a number loaded earlier
	/// through LoadData is kept.
	/// </summary>
	private int setMaterialNumber = -1;

	private void Start()
	{
		if (setMaterialNumber == -1)
		{
			this.SetRandomMaterial();
		}
	}

	public void SetRandomMaterial()
	{
		// Integer Range excludes its maximum, so 3 materials give a number from 0 to 299.
		this.SetMaterial(UnityEngine.Random.Range(0, this.matList.Length * 100));
	}

	public void SetMaterial(int randomNumber)
	{
		this.setMaterialNumber = randomNumber;
		// Example: 7 with 3 materials gives index 1, and since 7 % 3 is 1 the mesh stays visible.
		int materialIndex = randomNumber % this.matList.Length;
		this.smr.material = this.matList[materialIndex];
		if (this.randomlyHide)
		{
			this.smr.enabled = randomNumber % 3 != 0;
		}
	}

	public bool Hidden()
	{
		return this.randomlyHide && this.setMaterialNumber % 3 == 0;
	}

	public void LoadData(MaterialFromListData materialFromListData)
	{
		if (materialFromListData.materialNumber >= 0)
		{
			this.SetMaterial(materialFromListData.materialNumber);
		}
	}

	public MaterialFromListData GetSaveData()
	{
		return new MaterialFromListData
		{
			version = 0,
			materialNumber = this.setMaterialNumber
		};
	}
}
