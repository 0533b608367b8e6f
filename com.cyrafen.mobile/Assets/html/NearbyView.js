// The street view of a property page: shows the page's image urlimage in #imageview.
function createStreetMap(address) {
	var img = document.getElementById('imageview');
	img.src = urlimage;
	img.alt = address;
	return img;
}
