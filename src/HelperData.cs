/*
 * Shared depth and camera constants; the Z layers derive from TerrainMeshZ in declaration order,
 * so pivots sit at -3, chain attachments at 0.1 and coins at -4.
 */
using UnityEngine;

public static class HelperData {

    public static float TerrainMeshZ = 0f;
    public static float PivotZ = TerrainMeshZ - 3f;
    public static float ChainAttachObjectZ = TerrainMeshZ + 0.1f;
    public static float CoinZ = PivotZ - 1f;
    public static float HeroZ = 7.5f;

    public static float CameraLerpFactor = 0.07f;
    public static float PuzzleLevelEntryLerpFactor = 0.05f;
    public static float CameraDistanceFromHero = 25f;
    public static float PuzzleLevelCameraDistanceFromHero = 22f;
}
