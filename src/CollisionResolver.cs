using UnityEngine;

/// <summary>
/// Geometry of the ring of columns. Angles are in degrees in the x-z plane, measured from +x
/// towards +z, so a world position is (cos a, height, sin a) times the radius. Step s is the column
/// whose centre lies at angle -s * angleStep: a runner facing Right (direction -1) moves to higher
/// angles and lower steps, one facing Left the other way round. A column of step s is built by
/// turning an object at the ring's axis by s * angleStep about y. Heights are in floors of
/// blockHeight.
/// </summary>
public class CollisionResolver : MonoBehaviour
{
    /// <summary>
    /// How a body point touches the terrain: from above (vertical), against a column's side
    /// (horizontal) or on its edge (diagonal); all when it touches none of them.
    /// </summary>
    public enum mode
    {
        all,
        vertical,
        horizontal,
        diagonal
    }

    private TerrainGenerator _generator;

    private TerrainGenerator generator
    {
        get
        {
            if (_generator == null)
            {
                _generator = GetComponent<TerrainGenerator>();
            }

            return _generator;
        }
    }

    /// <summary>
    /// Degrees that one block of length (one step) takes on the ring.
    /// </summary>
    public static float lengthToAngle
    {
        get { return 360f / Level.Instance.circleSteps; }
    }

    /// <summary>
    /// Blocks of length in one degree of the ring.
    /// </summary>
    public static float angleToLength
    {
        get { return Level.Instance.circleSteps / 360f; }
    }

    /// <summary>
    /// Angle of the centre of step's column.
    /// </summary>
    public static float getPositionAngle(int step)
    {
        return normalizeAngle(-step * lengthToAngle);
    }

    /// <summary>
    /// Angle of a world position around the ring's axis.
    /// </summary>
    public static float getPositionAngle(Vector3 position)
    {
        return normalizeAngle(Mathf.Atan2(position.z, position.x) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Step whose column contains angle.
    /// </summary>
    public static int getStep(float angle)
    {
        return normalizeStep(Mathf.RoundToInt(-angle / lengthToAngle));
    }

    /// <summary>
    /// How far angle has crossed its column in the running direction given by directionAngle
    /// (0 running Right, 180 running Left): 0 on entering the column, 1 on leaving it.
    /// </summary>
    public static float getStepPosition(float angle, float directionAngle)
    {
        float position = Mathf.Repeat(angle / lengthToAngle + 0.5f, 1f);
        return Mathf.Cos(directionAngle * Mathf.Deg2Rad) >= 0f ? position : 1f - position;
    }

    /// <summary>
    /// Floor a world height stands on, e.g. 2 on top of two blocks; a hair below a block's top
    /// still counts as on it.
    /// </summary>
    public static int heightToStepHeight(float height)
    {
        return Mathf.FloorToInt(height / Level.Instance.blockHeight + 0.01f);
    }

    /// <summary>
    /// The position moved onto the ring at its angle, keeping its height.
    /// </summary>
    public static Vector3 normalizePoistion(Vector3 position)
    {
        return toWorldPos(getPositionAngle(position), position.y);
    }

    public static float normalizeAngle(float angle)
    {
        return Mathf.Repeat(angle, 360f);
    }

    public static int normalizeStep(int step)
    {
        return Beldera.CaMath.mod(step, Level.Instance.circleSteps);
    }

    /// <summary>
    /// World position on the ring at angle and world height.
    /// </summary>
    public static Vector3 toWorldPos(float angle, float height)
    {
        float radius = Level.Instance.radius;
        float rad = angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(rad) * radius, height, Mathf.Sin(rad) * radius);
    }

    /// <summary>
    /// Number of steps between two columns the short way round the ring.
    /// </summary>
    public static int DeltaStep(int a, int b)
    {
        int steps = Level.Instance.circleSteps;
        int delta = Beldera.CaMath.mod(a - b, steps);
        return Mathf.Min(delta, steps - delta);
    }

    /// <summary>
    /// True when the column at step stands exactly floor high, i.e. a body on that floor stands
    /// on it.
    /// </summary>
    public bool isOnTerrain(int step, int floor)
    {
        return getTerrain(step) == floor;
    }

    /// <summary>
    /// Height in floors of the column at step: its resting cubes and the pieces about to land on
    /// it.
    /// </summary>
    public int getTerrain(int step)
    {
        return generator.terrain[normalizeStep(step)];
    }
}
