/*
 * Groups located files into map clusters as a union-find forest. Each cluster starts from one
 * file, keeps a bounding box of its members' D3Location1 X and Y values, and records whether any
 * member is selected or unselected. AddCluster merges two trees when their combined extent stays
 * within the given distances, folding the second root's counts and bounds into the first root.
 * GetRoot finds a tree's representative and compresses the path, and only root clusters carry
 * complete totals.
 */
using Talrarel.Ctd.SharedModels.Files;


namespace Talrarel.Ctd.UserControls.Map.Points
{
    public class Cluster
    {
        public int NumberOfPoints { get; private set; }

        public double MinX { get; private set; }
        public double MinY { get; private set; }
        public double MaxX { get; private set; }
        public double MaxY { get; private set; }

        public bool HasSelected { get; private set; }
        public bool HasUnselected { get; private set; }

        //File represented by the current cluster when it holds a single point
        public FileModel File { get; private set; }


        public Cluster Parent { get; private set; }

        public Cluster(FileModel file)
        {
            // Bounds are seeded from the file's location before AddFile, so its min and max
            // comparisons start from that point rather than from zero.
            MinX = file.D3Location1.Value.X;
            MinY = file.D3Location1.Value.Y;

            MaxX = file.D3Location1.Value.X;
            MaxY = file.D3Location1.Value.Y;

            AddFile(file);
        }

        public void AddFile(FileModel file)
        {
            ++NumberOfPoints;

            if (MinX > file.D3Location1.Value.X) MinX = file.D3Location1.Value.X;

            if (MinY > file.D3Location1.Value.Y) MinY = file.D3Location1.Value.Y;

            if (MaxX < file.D3Location1.Value.X) MaxX = file.D3Location1.Value.X;

            if (MaxY < file.D3Location1.Value.Y) MaxY = file.D3Location1.Value.Y;


            if (file.IsSelected)
            {
                HasSelected = true;
            }
            else
            {
                HasUnselected = true;
            }

            if (NumberOfPoints == 1)
            {
                File = file;
            }
            else
            {
                File = null;
            }
        }

        public void AddCluster(Cluster cluster, double maxDistanceX, double maxDistanceY)
        {
            Cluster root1 = GetRoot();
            Cluster root2 = cluster.GetRoot();

            if (root1 == root2) return;

            // Rejects the merge if the union would be wider or taller than allowed; for example,
            // with maxDistanceX 10, root1 spanning X 0–4 and root2 spanning X 8–15 gives 15 − 0 =
            // 15 > 10.
            if (root1.MaxX - root2.MinX > maxDistanceX ||
                root1.MaxY - root2.MinY > maxDistanceY ||

                root2.MaxX - root1.MinX > maxDistanceX ||
                root2.MaxY - root1.MinY > maxDistanceY) return;


            root1.NumberOfPoints += root2.NumberOfPoints;

            if (root1.MinX > root2.MinX) root1.MinX = root2.MinX;
            if (root1.MinY > root2.MinY) root1.MinY = root2.MinY;
            if (root1.MaxX < root2.MaxX) root1.MaxX = root2.MaxX;
            if (root1.MaxY < root2.MaxY) root1.MaxY = root2.MaxY;

            if (root2.HasSelected) root1.HasSelected = true;
            if (root2.HasUnselected) root1.HasUnselected = true;

            root1.File = null;

            root2.Parent = root1;
        }

        public Cluster GetRoot()
        {
            if (Parent == null)
                return this;

            Cluster root = Parent.GetRoot();

            // Points this node directly at the root so later lookups skip the intermediate
            // clusters.
            if (Parent != root)
                Parent = root;

            return root;
        }
    }
}
