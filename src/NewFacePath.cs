/*
 * The files that make up one saved custom face: the ear, eye, face and nose pictures, the face's
 * icon, and the index of the face type (filter) they were made with. GameData fills one per save
 * slot.
 */
public struct NewFacePath
{
    public string ear;
    public string eye;
    public string face;
    public string nose;
    public string faceIcon;
    public int typeIndex;
}
