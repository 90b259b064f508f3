/*
 * Tracks a reference-counted resource loaded through an enumerator and freed later.
 */
using System.Collections;

public interface IStoreAssetPath
{
	IEnumerator loadRes();
	void freeRes();
	void addLoadResRefCount();
	bool isLoadResSuccess();
	bool isLoadResFinish();
	bool isLoadResInProgress();
}
