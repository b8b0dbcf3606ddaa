/*
 * Marks a class with a bundle root path string, fixed at construction.
 */
using System;

[AttributeUsage( AttributeTargets.Class )]
public class BundleRootPathAttribute : Attribute
{
	public readonly string pathName;
	public BundleRootPathAttribute( string pathName )
	{
		this.pathName = pathName;
	}
}
