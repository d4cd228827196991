using UnityEngine;

/// <summary>
/// A point on a sphere around a center, by its radius, polar angle and elevation angle (radians),
/// each kept between its limits; loopElevation lets the elevation wrap round. Used to turn the
/// cards of the mix screen around its center.
/// </summary>
public class SphericalCoordinates
{
	public Vector3 center;
	public float radius;
	public float polar;
	public float elevation;
	public bool loopElevation;

	readonly float minRadius, maxRadius, minPolar, maxPolar, minElevation, maxElevation;

	public SphericalCoordinates(Vector3 center, float minRadius, float maxRadius, float minPolarDegrees, float maxPolarDegrees, float minElevationDegrees, float maxElevationDegrees)
	{
		this.center = center;
		this.minRadius = minRadius;
		this.maxRadius = maxRadius;
		minPolar = minPolarDegrees * Mathf.Deg2Rad;
		maxPolar = maxPolarDegrees * Mathf.Deg2Rad;
		minElevation = minElevationDegrees * Mathf.Deg2Rad;
		maxElevation = maxElevationDegrees * Mathf.Deg2Rad;
		radius = maxRadius;
	}

	public SphericalCoordinates TranslateRadius(float delta)
	{
		radius = Mathf.Clamp(radius + delta, minRadius, maxRadius);
		return this;
	}

	public SphericalCoordinates SetPolarAngle(float value)
	{
		polar = Mathf.Clamp(value, minPolar, maxPolar);
		return this;
	}

	public SphericalCoordinates SetElevationAngle(float value)
	{
		elevation = loopElevation ? Mathf.Repeat(value, maxElevation - minElevation) + minElevation : Mathf.Clamp(value, minElevation, maxElevation);
		return this;
	}

	public SphericalCoordinates RotateElevationAngle(float delta)
	{
		return SetElevationAngle(elevation + delta);
	}

	/// <summary>The point relative to the center.</summary>
	public Vector3 toCartesian
	{
		get
		{
			float a = radius * Mathf.Cos(elevation);
			return new Vector3(a * Mathf.Cos(polar), radius * Mathf.Sin(elevation), a * Mathf.Sin(polar));
		}
	}
}
