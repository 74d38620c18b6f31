// Stand-in for Unity's Matrix4x4 (UnityEngine math): a transform's matrix by its columns.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        readonly Vector3 column0, column1, column2, column3;

        internal Matrix4x4(Vector3 column0, Vector3 column1, Vector3 column2, Vector3 column3)
        {
            this.column0 = column0;
            this.column1 = column1;
            this.column2 = column2;
            this.column3 = column3;
        }
    }
}
