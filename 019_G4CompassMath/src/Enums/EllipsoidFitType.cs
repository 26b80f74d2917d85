namespace G4CompassMath.Enums
{
	/*! \enum EllipsoidFitType
	* \brief Describes how the soft iron analysis is done by using least square fit.
	* When kEllipsoidFit_EllipsoidNoRotation is used the ellipsoid axis are not allowed to be at
	* an angle with axis, thus ellipsoid fit can have only one offset and field strength per given axis.
	* When kSphere is used, axis ratio is set to 1, thus sphere field strength and one offset is calculated.
	    */
	public enum EllipsoidFitType
	{
		// Find the best fitting ellipsoid using all rotation.
		kEllipsoidFit_Ellipsoid,
		// Find the best solution for three axis, not allowing
		// rotation. Each axis has its own amplitude and offset.
		kEllipsoidFit_EllipsoidNoRotation,
		// Find the best 3D solution, not allowing rotation nor axis ratios, only sphere.
		kEllipsoidFit_Sphere
	}
}
