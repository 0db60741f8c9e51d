using UnityEngine;

public class DataAccessor : MonoBehaviour { }
