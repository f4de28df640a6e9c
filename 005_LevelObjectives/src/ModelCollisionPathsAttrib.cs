/*
 * Inspector attribute that builds two ResManAsset descriptors with the same root path and folder
 * filters. One uses the model prefab extension and the other the collision prefab extension. It
 * also stores the keepCollisionInSync flag.
 */
using UnityEngine;

public class ModelCollisionPathsAttrib : PropertyAttribute
{
	public ModelCollisionPathsAttrib(bool keepCollisionInSync = true, string rootPath = null, string modelExtension = ".model.prefab", string collisionExtension = ".collision.prefab", string[] includeFolders = null, string[] excludeFolders = null)
	{
		this.keepCollisionInSync = keepCollisionInSync;
		// Both descriptors pass null as their third argument; they differ only in extension.
		modelAttrib = new ResourceMan.ResManAsset(rootPath, modelExtension, null, includeFolders, excludeFolders);
		collisionAttrib = new ResourceMan.ResManAsset(rootPath, collisionExtension, null, includeFolders, excludeFolders);
	}

	public ResourceMan.ResManAsset modelAttrib { get; private set; }

	public ResourceMan.ResManAsset collisionAttrib { get; private set; }

	public bool keepCollisionInSync { get; private set; }
}
