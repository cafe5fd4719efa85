// Виды животных, по порядку префабов в BoardController.AnimalPrefabs; значения идут от 0 без пропусков
public enum AnimalType {
    Cat,
    Dog,
    Frog,
    Owl,
    Pig,
    Rabbit
}
