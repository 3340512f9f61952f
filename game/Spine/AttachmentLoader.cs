/*
 * A factory interface with one creator for each attachment kind. The region and mesh creators take
 * a path as well as a name, while the bounding box, path, point and clipping creators take only a
 * skin and a name. AttachmentType lists seven kinds, including Linkedmesh, which has no creator of
 * its own.
 */
namespace Spine {
	public interface AttachmentLoader {
		RegionAttachment NewRegionAttachment (Skin skin, string name, string path);

		MeshAttachment NewMeshAttachment (Skin skin, string name, string path);

		BoundingBoxAttachment NewBoundingBoxAttachment (Skin skin, string name);

		PathAttachment NewPathAttachment (Skin skin, string name);

		PointAttachment NewPointAttachment (Skin skin, string name);

		ClippingAttachment NewClippingAttachment (Skin skin, string name);
	}

	public enum AttachmentType { Region, Boundingbox, Mesh, Linkedmesh, Path, Point, Clipping };
}
